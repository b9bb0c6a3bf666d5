/*
 * Holds the view model for a signature image: the symbol, the target parameter and an ordered list
 * of parts whose positions and allowed move directions it keeps current. Parts are appended
 * through RegisterPart, which records each part's original index and recomputes the move
 * directions of all parts. Navigation helpers walk the list with a filter for parameters or for
 * movable parameters, optionally wrapping around. After reordering, SignatureWasChanged compares
 * positions against the recorded indexes, and GetParameters, GetAllParameters and
 * GetArgumentIndexes read the new order back out.
 */
using DevExpress.CodeAnalysis;
using DevExpress.Mvvm;
using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.ExceptionServices;
using System.Windows.Media;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
    public class SignatureImageMarking : ViewModelBase {
        public SignatureImageMarking(ISymbol symbol, IParameterSymbol parameter, bool forceAllowing) {
            Symbol = symbol;
            TargetParameter = parameter;
            Parts = new List<SignatureImagePart>();
            ForceAllowing = forceAllowing;
        }

        /// <summary>
        /// A part can move in a direction only if a neighbouring parameter exists there and
        /// reordering with it is allowed.
        /// </summary>
        private MoveDirection GetMoveDirection(SignatureImagePart part) {
            var l = CanMoveParameterLeft(part);
            var r = CanMoveParameterRight(part);
            if (l && r)
                return MoveDirection.BothDirections;
            if (l)
                return MoveDirection.LeftOnly;
            if (r)
                return MoveDirection.RightOnly;
            return MoveDirection.None;
        }

        private Func<SignatureImagePart, bool> GetDefaultParameterCheck() {
            return part => part.PartType == SignatureImagePartType.Parameter;
        }

        /// <summary>
        /// Movable means a parameter with at least one allowed direction, which depends on
        /// RefreshDirections having run since the last change.
        /// </summary>
        private Func<SignatureImagePart, bool> GetMovableParameterCheck() {
            return part => part.PartType == SignatureImagePartType.Parameter && part.MoveDirection != MoveDirection.None;
        }

        private SignatureImagePart GetFirstParameter(Func<SignatureImagePart, bool> check) {
            return Parts.FirstOrDefault(check);
        }

        private SignatureImagePart GetLastParameter(Func<SignatureImagePart, bool> check) {
            return Parts.LastOrDefault(check);
        }

        /// <summary>
        /// Scans forward from the part's index for the next match. Null input, or running off the
        /// end, returns null, or with cycle the first match in the whole list, which can be the
        /// same part again when it is the only match.
        /// </summary>
        private SignatureImagePart GetNextParameter(SignatureImagePart part, Func<SignatureImagePart, bool> check, bool cycle = false) {
            if (part == null) {
                if (!cycle)
                    return null;
                return GetFirstParameter(check);
            }
            int p = Parts.IndexOf(part);
            while (p >= 0 && p < Parts.Count - 1) {
                var next = Parts[++p];
                if (check(next))
                    return next;
            }
            if (!cycle)
                return null;
            return GetFirstParameter(check);
        }

        /// <summary>
        /// Scans backward; with cycle, null input starts at the first match, while running off the
        /// start wraps to the last match.
        /// </summary>
        private SignatureImagePart GetPreviousParameter(SignatureImagePart part, Func<SignatureImagePart, bool> check, bool cycle = false) {
            if (part == null) {
                if (!cycle)
                    return null;
                return GetFirstParameter(check);
            }
            int p = Parts.IndexOf(part);
            while (p > 0) {
                var prev = Parts[--p];
                if (check(prev))
                    return prev;
            }
            if (!cycle)
                return null;
            return GetLastParameter(check);
        }

        /// <summary>
        /// Lays parts out in reading order: each part follows the previous one on the same line,
        /// and a change of Line resets X to zero and moves Y down by the height of the preceding
        /// part. The first part keeps its position and only contributes its width and height.
        /// Example: first width 10, second on the same line with height 15 lands at X 10, Y 0, and
        /// a third part on the next line lands at X 0, Y 15.
        /// </summary>
        internal void RefreshLocations() {
            var first = Parts.FirstOrDefault();
            if (first == null)
                return;
            double prevX = first.Width;
            double prevY = 0d;
            double height = first.Height;
            double prevL = first.Line;
            for (int i = 1; i < Parts.Count; i++) {
                var part = Parts[i];
                if (part.Line != prevL) {
                    prevX = 0d;
                    prevY += height;
                }
                part.X = prevX;
                part.Y = prevY;
                prevX = part.X + part.Width;
                prevL = part.Line;
                height = part.Height;
            }
        }

        /// <summary>
        /// Every part is recomputed, because adding or moving one part changes its neighbours'
        /// options too.
        /// </summary>
        internal void RefreshDirections() {
            foreach (var p in Parts)
                p.MoveDirection = GetMoveDirection(p);
        }

        /// <summary>
        /// Compares each part's Data with the symbol using == and skips parts that cannot move.
        /// </summary>
        public SignatureImagePart FindMovableParameter(IParameterSymbol parameter) {
            return Parts?.FirstOrDefault(part => part.PartType == SignatureImagePartType.Parameter && part.Data == parameter && part.MoveDirection != MoveDirection.None);
        }

        /// <summary>
        /// Keeps the marking order and appends declaration parameters whose names are not yet
        /// present, except that a missing this-parameter goes to the front. If either sequence is
        /// null the other is returned as an array. Example: marking (b, a) and declaration (self,
        /// a, b, c), with self as the this-parameter, gives (self, b, a, c).
        /// </summary>
        private IParameterSymbol[] MergeParameters(IParameterSymbol thisParameter, IEnumerable<IParameterSymbol> parametersInMarking, IEnumerable<IParameterSymbol> parametersInDeclaration) {
            if (parametersInMarking == null) {
                if (parametersInDeclaration == null)
                    return null;
                return parametersInDeclaration.ToArray();
            }
            if (parametersInDeclaration == null) {
                if (parametersInMarking == null)
                    return null;
                return parametersInMarking.ToArray();
            }
            var result = new List<IParameterSymbol>();
            result.AddRange(parametersInMarking);
            foreach (var parameter in parametersInDeclaration) {
                var has = result.FirstOrDefault(p => p.Name == parameter.Name);
                if (has == null) {
                    if (parameter == thisParameter)
                        result.Insert(0, parameter);
                    else
                        result.Add(parameter);
                }
            }
            return result.ToArray();
        }

        public IParameterSymbol[] GetAllParameters() {
            var inMarking = GetParameters();
            // Only an unreduced extension method, seen in its static form with the receiver as its
            // first declared parameter, has a this-parameter singled out.
            var inDeclaration = Symbol.GetParameters();
            IParameterSymbol thisParameter = null;
            if (Symbol is IMethodSymbol) {
                IMethodSymbol sym = (IMethodSymbol)Symbol;
                if (sym.IsExtensionMethod && sym.ReducedFrom == null)
                    thisParameter = sym.Parameters.FirstOrDefault();
            }
            return MergeParameters(thisParameter, inMarking, inDeclaration);
        }

        /// <summary>
        /// Returns parameter symbols in current part order, keeping only the first params parameter
        /// when several parts carry one.
        /// </summary>
        public IParameterSymbol[] GetParameters() {
            bool hasParamsParameter = false;
            var result = new List<IParameterSymbol>();
            foreach (var part in Parts) {
                if (part.PartType != SignatureImagePartType.Parameter)
                    continue;
                var parameter = part.Data as IParameterSymbol;
                if (parameter == null)
                    continue;
                if (!parameter.IsParams || !hasParamsParameter)
                    result.Add(parameter);
                if (parameter.IsParams)
                    hasParamsParameter = true;
            }
            return result.ToArray();
        }

        /// <summary>
        /// For argument parts, lists their current positions ordered by their original indexes.
        /// Example: argument parts with indexes 2, 0, 1 sort to 0, 1, 2 and give 1, 2, 0. Duplicate
        /// indexes all map to the first matching position.
        /// </summary>
        public int[] GetArgumentIndexes() {
            var int32s = Parts.Where(part => part is ArgumentImagePart).Select(part => part.Index).ToArray();
            var int32sNew = new int[int32s.Length];
            int32s.CopyTo(int32sNew, 0);
            Array.Sort(int32sNew);
            var result = new List<int>();
            foreach (var i in int32sNew) {
                var index = Array.IndexOf(int32s, i);
                result.Add(index);
            }
            return result.ToArray();
        }

        public SignatureImagePart GetFirstParameter() {
            return GetFirstParameter(GetDefaultParameterCheck());
        }

        public SignatureImagePart GetLastParameter() {
            return GetLastParameter(GetDefaultParameterCheck());
        }

        public SignatureImagePart GetFirstMovableParameter() {
            return GetFirstParameter(GetMovableParameterCheck());
        }

        public SignatureImagePart GetLastMovableParameter() {
            return GetLastParameter(GetMovableParameterCheck());
        }

        public SignatureImagePart GetNextParameter(SignatureImagePart part, bool cycle = false) {
            return GetNextParameter(part, GetDefaultParameterCheck(), cycle);
        }

        public SignatureImagePart GetPreviousParameter(SignatureImagePart part, bool cycle = false) {
            return GetPreviousParameter(part, GetDefaultParameterCheck(), cycle);
        }

        public SignatureImagePart GetNextMovableParameter(SignatureImagePart part, bool cycle = false) {
            return GetNextParameter(part, GetMovableParameterCheck(), cycle);
        }

        public SignatureImagePart GetPreviousMovableParameter(SignatureImagePart part, bool cycle = false) {
            return GetPreviousParameter(part, GetMovableParameterCheck(), cycle);
        }

        /// <summary>
        /// ForceAllowing bypasses the parts' own rule, but a move still needs a neighbour.
        /// </summary>
        private bool CanReorder(SignatureImagePart it, SignatureImagePart with) {
            if (with == null)
                return false;
            if (ForceAllowing)
                return true;
            return it.CanReorderWith(with);
        }

        /// <summary>
        /// Neighbours are the adjacent parameters regardless of movability, so a blocked parameter
        /// still counts as the neighbour.
        /// </summary>
        public bool CanMoveParameterLeft(SignatureImagePart part) {
            return CanReorder(part, GetPreviousParameter(part));
        }

        public bool CanMoveParameterRight(SignatureImagePart part) {
            return CanReorder(part, GetNextParameter(part));
        }

        /// <summary>
        /// The index recorded here is the part's original position, which SignatureWasChanged and
        /// GetArgumentIndexes later compare against.
        /// </summary>
        public void RegisterPart(SignatureImagePart part) {
            Parts.Add(part);
            part.SetParent(this);
            part.SetIndex(Parts.IndexOf(part));
            RefreshDirections();
        }

        /// <summary>
        /// Any part whose current position differs from the index recorded at registration means
        /// the parts were reordered.
        /// </summary>
        public bool SignatureWasChanged() {
            if (Parts == null)
                return false;
            for (int i = 0; i < Parts.Count(); i++) {
                var part = Parts[i];
                if (part.Index != i)
                    return true;
            }
            return false;
        }

        public bool ForceAllowing { get; }
        public ImageSource Image { get { return GetProperty(() => Image); } set { SetProperty(() => Image, value); } }
        public ISymbol Symbol { get; }
        public IParameterSymbol TargetParameter { get; }
        /// <summary>
        /// The setter is private and the list is changed in place, so adding parts raises no
        /// property notification.
        /// </summary>
        public List<SignatureImagePart> Parts { get { return GetProperty(() => Parts); } private set { SetProperty(() => Parts, value); } }
        public double BackgroundY { get { return GetProperty(() => BackgroundY); } set { SetProperty(() => BackgroundY, value); } }
        public double SignatureY { get { return GetProperty(() => SignatureY); } set { SetProperty(() => SignatureY, value); } }
        public double SignatureWidth { get { return GetProperty(() => SignatureWidth); } set { SetProperty(() => SignatureWidth, value); } }
        public double SignatureHeight { get { return GetProperty(() => SignatureHeight); } set { SetProperty(() => SignatureHeight, value); } }
    }
}
