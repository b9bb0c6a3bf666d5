/*
 * Holds the three settings for the parameter-object refactoring (nesting, access and kind of
 * generated type) and moves them to and from a DecoupledStorage under the "General" section. A new
 * instance starts with AccordingVisibility nesting, Private access and a Struct type. LoadFrom
 * builds those defaults first and then lays the stored values over them, so a key that is missing
 * from storage keeps its default. Save writes the same three keys that Load reads, so one instance
 * can be saved and loaded back without loss.
 */
using DevExpress.CodeRush.Core;

namespace Refactor_IntroduceParameterObject {
    public class IntroduceParameterObjectOptions {
        private const NestParameterObject ENUM_NestParameterObjectDefault = NestParameterObject.AccordingVisibility;
        private const ParameterObjectAccess ENUM_ParameterObjecAccessDefault = ParameterObjectAccess.Private;
        private const ParameterObjectType ENUM_ParameterObjecTypeDefault = ParameterObjectType.Struct;
        #region Local metadata
        private NestParameterObject _NestParameterObject;
        private ParameterObjectAccess _ParameterObjectAccess;
        private ParameterObjectType _ParameterObjectType;

        #endregion

        public IntroduceParameterObjectOptions() {
            ResetToDefaults();
        }

        /// <summary>
        /// These values must match the fallbacks passed to ReadEnum in Load. Otherwise a fresh
        /// instance and one loaded from empty storage would disagree.
        /// </summary>
        private void ResetToDefaults() {
            _NestParameterObject = NestParameterObject.AccordingVisibility;
            _ParameterObjectType = ParameterObjectType.Struct;
            _ParameterObjectAccess = ParameterObjectAccess.Private;
        }

        /// <summary>
        /// With a null storage, Load changes nothing, so the result is simply the defaults.
        /// </summary>
        public static IntroduceParameterObjectOptions LoadFrom(DecoupledStorage storage) {
            IntroduceParameterObjectOptions result = new IntroduceParameterObjectOptions();
            result.Load(storage);
            return result;
        }

        /// <summary>
        /// A null storage leaves the current values untouched rather than resetting them. Each key
        /// read falls back to the same default the constructor uses.
        /// </summary>
        public void Load(DecoupledStorage storage) {
            if(storage == null)
                return;

            _NestParameterObject = (NestParameterObject)storage.ReadEnum("General", "NestParameterObject", typeof(NestParameterObject), NestParameterObject.AccordingVisibility);
            _ParameterObjectAccess = (ParameterObjectAccess)storage.ReadEnum("General", "ParameterObjectAccess", typeof(ParameterObjectAccess), ParameterObjectAccess.Private);
            _ParameterObjectType = (ParameterObjectType)storage.ReadEnum("General", "ParameterObjectType", typeof(ParameterObjectType), ParameterObjectType.Struct);
        }
        /// <summary>
        /// A null storage writes nothing and raises no error.
        /// </summary>
        public void Save(DecoupledStorage storage) {
            if(storage == null)
                return;
            storage.WriteEnum("General", "NestParameterObject", _NestParameterObject);
            storage.WriteEnum("General", "ParameterObjectAccess", _ParameterObjectAccess);
            storage.WriteEnum("General", "ParameterObjectType", _ParameterObjectType);
        }

        /// <summary>
        /// Each call returns a separate new instance, so changing one never affects another.
        /// </summary>
        public static IntroduceParameterObjectOptions Default {
            get { return new IntroduceParameterObjectOptions(); }
        }

        public NestParameterObject NestParameterObject {
            get { return _NestParameterObject; }
            // An equal value returns early, and a different value is simply stored. Nothing else
            // is notified either way.
            set {
                if(_NestParameterObject == value)
                    return;
                _NestParameterObject = value;
            }
        }

        public ParameterObjectAccess ParameterObjectAccess {
            get { return _ParameterObjectAccess; }
            set {
                if(_ParameterObjectAccess == value)
                    return;
                _ParameterObjectAccess = value;
            }
        }

        public ParameterObjectType ParameterObjectType {
            get { return _ParameterObjectType; }
            set {
                if(_ParameterObjectType == value)
                    return;
                _ParameterObjectType = value;
            }
        }
    }
}
