/*
 * Holds accessor row ids collected from metadata and returns them as MethodDef tokens through
 * MetaDataToken.TokenFromRid. MethodSemanticsContainer keeps two lists that are filled by separate
 * Add calls and handed out together. PropertyContainer and EventContainer take row ids through
 * their setters, and their visibility-aware getters first clear any id that a MetaDataScope
 * reports as invisible. That clearing changes the stored ids, so every later GetAccessors call
 * sees the cleared values.
 */
using System;
using System.Collections.Generic;
using DevExpress.DXCore.MetaData.Interop;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// Nothing here ties an entry in one list to an entry in the other; any pairing depends on
    /// callers adding to both lists in the same order.
    /// </summary>
    internal class MethodSemanticsContainer
    {
        private List<UInt32> _EventsOrProperties = new List<uint>();
        private List<UInt32> _Semantics = new List<uint>();

        internal void AddEventsOrProperties(UInt32 eventOrProperty)
        {
            this._EventsOrProperties.Add(eventOrProperty);
        }

        internal void AddSemantics(UInt32 semantics)
        {
            this._Semantics.Add(semantics);
        }

        /// <summary>
        /// Returns the live lists, not copies, so Add calls made later show up in lists already
        /// returned.
        /// </summary>
        internal void GetMethodSemanticsValues(out List<UInt32> semanticsFlag, out List<UInt32> eventsOrProperties)
        {
            semanticsFlag = this._Semantics;
            eventsOrProperties = this._EventsOrProperties;
        }
    }

    internal class PropertyContainer
    {
        /// <summary>
        /// MethodDef table id in the top byte of a token; row ids are combined with it to form full
        /// tokens.
        /// </summary>
        private const UInt32 MethodDefTokenType = 0x06000000;

        /// <summary>
        /// Stored as a bare row id; GetAccessorsIfVisible treats 0 as no accessor.
        /// </summary>
        private UInt32 _Setter;
        private UInt32 _Getter;

        /// <summary>
        /// Reads through the properties and ignores visibility, but it still reflects any ids that
        /// GetAccessorsIfVisible has already cleared to 0.
        /// </summary>
        internal void GetAccessors(out UInt32 setter, out UInt32 getter)
        {
            setter = MetaDataToken.TokenFromRid(this.Setter, MethodDefTokenType);
            getter = MetaDataToken.TokenFromRid(this.Getter, MethodDefTokenType);
        }

        /// <summary>
        /// The stored accessor row ids are cleared when hidden, so later calls on this instance
        /// also see zero.
        /// </summary>
        internal Boolean GetAccessorsIfVisible(out UInt32 setter, out UInt32 getter, DevExpress.DXCore.MetaData.Internal.MetaDataScope scope)
        {
            // IsInvisibleMember is given the bare row id, not a full token.
            if (scope.IsInvisibleMember(_Setter) == true)
                _Setter = 0;
            if (scope.IsInvisibleMember(_Getter) == true)
                _Getter = 0;

            // Tokens are built even for cleared ids, so the out values are set whichever way the
            // method returns.
            setter = MetaDataToken.TokenFromRid(this._Setter, MethodDefTokenType);
            getter = MetaDataToken.TokenFromRid(this._Getter, MethodDefTokenType);

            // Returns false only when no accessor is left after the filtering.
            if (this._Setter == 0 && this._Getter == 0)
                return false;
            return true;
        }

        internal UInt32 Setter
        {
            get { return _Setter; }
            set { _Setter = value; }
        }

        internal UInt32 Getter
        {
            get { return _Getter; }
            set { _Getter = value; }
        }
    }

    /// <summary>
    /// Follows the same pattern as PropertyContainer, with three accessors and the same
    /// MethodDefTokenType.
    /// </summary>
    internal class EventContainer
    {
        private const UInt32 MethodDefTokenType = 0x06000000;

        private UInt32 _AddMethod;
        private UInt32 _RemoveMethod;
        private UInt32 _RaiseMethod;

        internal void GetAccessors(out UInt32 addMethod, out UInt32 removeMethod, out UInt32 raiseMethod)
        {
            addMethod = MetaDataToken.TokenFromRid(this.AddMethod, MethodDefTokenType);
            removeMethod = MetaDataToken.TokenFromRid(this.RemoveMethod, MethodDefTokenType);
            raiseMethod = MetaDataToken.TokenFromRid(this.RaiseMethod, MethodDefTokenType);
        }

        internal Boolean GetAccessorsIfVisible(out UInt32 addMethod, out UInt32 removeMethod, out UInt32 raiseMethod, DevExpress.DXCore.MetaData.Internal.MetaDataScope scope)
        {
            // As with properties, hidden accessors are cleared in place, and the change persists.
            if (scope.IsInvisibleMember(_AddMethod) == true)
                _AddMethod = 0;
            if (scope.IsInvisibleMember(_RemoveMethod) == true)
                _RemoveMethod = 0;
            if (scope.IsInvisibleMember(_RaiseMethod) == true)
                _RaiseMethod = 0;

            addMethod = MetaDataToken.TokenFromRid(this._AddMethod, MethodDefTokenType);
            removeMethod = MetaDataToken.TokenFromRid(this._RemoveMethod, MethodDefTokenType);
            raiseMethod = MetaDataToken.TokenFromRid(this._RaiseMethod, MethodDefTokenType);

            // A single remaining accessor, such as only a raise method, is enough for the method
            // to return true.
            if (this._AddMethod == 0 && this._RemoveMethod == 0 && this._RaiseMethod == 0)
                return false;
            return true;
        }

        internal UInt32 AddMethod
        {
            get { return _AddMethod; }
            set { _AddMethod = value; }
        }

        internal UInt32 RemoveMethod
        {
            get { return _RemoveMethod; }
            set { _RemoveMethod = value; }
        }

        internal UInt32 RaiseMethod
        {
            get { return _RaiseMethod; }
            set { _RaiseMethod = value; }
        }
    }
}
