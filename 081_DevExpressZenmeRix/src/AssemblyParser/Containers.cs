/*
 * Holds per-member metadata gathered while parsing: a start/end range, the method-semantics
 * association lists, and the accessor row numbers of properties and events. The property and event
 * containers store plain row numbers and turn them into MethodDef tokens (type 0x06000000) only
 * when asked. Their ...IfVisible methods first clear any accessor that the scope reports as
 * invisible.
 */
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData.Internal;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.AssemblyParser {
    /// <summary>
    /// A pair of bounds; nothing here checks that Start is at most End.
    /// </summary>
    class MappingContainer {
        public uint Start;
        public uint End;
        public MappingContainer(uint start, uint end) {
            Start = start;
            End = end;
        }
    }
    class MethodSemanticsContainer {
        List<uint> _EventsOrProperties = new List<uint>();
        List<uint> _Semantics = new List<uint>();
        internal void AddEventsOrProperties(uint eventOrProperty) {
            _EventsOrProperties.Add(eventOrProperty);
        }
        internal void AddSemantics(uint association) {
            _Semantics.Add(association);
        }
        /// <summary>
        /// Hands out the container's own List instances, so changes made by the caller show up
        /// here.
        /// </summary>
        internal void GetMethodSemanticsValues(out List<uint> semanticsFlag, out List<uint> eventsOrProperties) {
            semanticsFlag = _Semantics;
            eventsOrProperties = _EventsOrProperties;
        }
    }
    class PropertyContainer {
        const uint MethodDefTokenType = 0x06000000;
        uint _Setter;
        uint _Getter;
        /// <summary>
        /// Builds tokens from the stored row numbers through MetaDataToken.TokenFromRid, including
        /// when a row is zero.
        /// </summary>
        internal void GetAccessors(out uint setter, out uint getter) {
            setter = MetaDataToken.TokenFromRid(Setter, MethodDefTokenType);
            getter = MetaDataToken.TokenFromRid(Getter, MethodDefTokenType);
        }
        /// <summary>
        /// Clearing is permanent: an invisible accessor stays 0 for later calls, GetAccessors
        /// included. Returns false when neither accessor is left, though the out tokens are still
        /// set.
        /// </summary>
        internal bool GetAccessorsIfVisible(out uint setter, out uint getter, MetaDataScope scope) {
            if(scope.IsInvisibleMember(_Setter))
                _Setter = 0;
            if(scope.IsInvisibleMember(_Getter))
                _Getter = 0;
            setter = MetaDataToken.TokenFromRid(_Setter, MethodDefTokenType);
            getter = MetaDataToken.TokenFromRid(_Getter, MethodDefTokenType);
            if(_Setter == 0 && _Getter == 0)
                return false;
            return true;
        }
        internal uint Setter {
            get { return _Setter; }
            set { _Setter = value; }
        }
        internal uint Getter {
            get { return _Getter; }
            set { _Getter = value; }
        }
    }
    class EventContainer {
        const uint MethodDefTokenType = 0x06000000;
        uint _AddMethod;
        uint _RemoveMethod;
        uint _RaiseMethod;
        internal void GetAccessors(out uint addMethod, out uint removeMethod, out uint raiseMethod) {
            addMethod = MetaDataToken.TokenFromRid(AddMethod, MethodDefTokenType);
            removeMethod = MetaDataToken.TokenFromRid(RemoveMethod, MethodDefTokenType);
            raiseMethod = MetaDataToken.TokenFromRid(RaiseMethod, MethodDefTokenType);
        }
        /// <summary>
        /// Works as for properties but over three accessors, and returns false only when all three
        /// end up 0.
        /// </summary>
        internal bool GetAccessorsIfVisible(out uint addMethod, out uint removeMethod, out uint raiseMethod, MetaDataScope scope) {
            if(scope.IsInvisibleMember(_AddMethod))
                _AddMethod = 0;
            if(scope.IsInvisibleMember(_RemoveMethod))
                _RemoveMethod = 0;
            if(scope.IsInvisibleMember(_RaiseMethod))
                _RaiseMethod = 0;
            addMethod = MetaDataToken.TokenFromRid(_AddMethod, MethodDefTokenType);
            removeMethod = MetaDataToken.TokenFromRid(_RemoveMethod, MethodDefTokenType);
            raiseMethod = MetaDataToken.TokenFromRid(_RaiseMethod, MethodDefTokenType);
            if(_AddMethod == 0 && _RemoveMethod == 0 && _RaiseMethod == 0)
                return false;
            return true;
        }
        internal uint AddMethod {
            get { return _AddMethod; }
            set { _AddMethod = value; }
        }
        internal uint RemoveMethod {
            get { return _RemoveMethod; }
            set { _RemoveMethod = value; }
        }
        internal uint RaiseMethod {
            get { return _RaiseMethod; }
            set { _RaiseMethod = value; }
        }
    }
}
