/*
 * Helper routines that work on raw native structures through fixed byte offsets and forward to
 * MicroStation relationship, element and tool calls. Managed objects are kept reachable from
 * native memory as 32-bit GCHandle values: string and property-data slots go through GCRootSet and
 * GCRootGet, while the form and listener slots hold handles directly. The MSVariantEx group is the
 * largest. It loads a variant from an IPropertyData, formats it as text, parses text back, and
 * writes either a plain number or an expression that is evaluated against the element and checked
 * against the data option's range. The LockApmTool routines show a form at construction, use its
 * check boxes to choose whether the picked element, its children or its parents get enabled or
 * disabled, and dispose the form on cleanup. Most remaining tool routines return fixed answers to
 * the element set tool's questions.
 */
using Bentley.APModeling.Info;
internal partial class Module1 {
    /// <summary>
    /// Returns a lazily created unmanaged ANSI copy of the string rooted at offset 8, or zero when
    /// the flag byte at offset 4 is set.
    /// </summary>
    internal static unsafe nint ScopedStringGetAnsiHandle(Bentley.Interop.ScopedString* self) {
        // A nonzero byte at offset 4 means no text is offered, so no buffer is made and the cached
        // slots are left alone.
        if (*(byte*)((nint)self + 4) != 0) {
            return System.IntPtr.Zero;
        }
        // Offset 12 caches the ANSI buffer as a 32-bit value; zero means not yet made, so the copy
        // is allocated only on the first call and later calls return the same pointer.
        if (*(int*)((nint)self + 12) == 0) {
            System.IntPtr ansi = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(StringRootGet((StringRoot*)((nint)self + 8)));
            *(int*)((nint)self + 12) = ansi.ToInt32();
        }
        return new System.IntPtr(*(int*)((nint)self + 12));
    }
    /// <summary>
    /// Shares the cached buffer of ScopedStringGetAnsiHandle, so repeated calls return the same
    /// pointer rather than new copies.
    /// </summary>
    internal static unsafe sbyte* ScopedStringGetAnsiChars(Bentley.Interop.ScopedString* self) {
        if (*(byte*)((nint)self + 4) != 0) {
            return null;
        }
        System.IntPtr ansi = ScopedStringGetAnsiHandle(self);
        return (sbyte*)ansi.ToPointer();
    }
    /// <summary>
    /// Unicode counterpart of the ANSI accessor, with its own cache at offset 16 so both encodings
    /// can exist side by side for the same string.
    /// </summary>
    internal static unsafe char* ScopedStringGetWideChars(Bentley.Interop.ScopedString* self) {
        if (*(byte*)((nint)self + 4) != 0) {
            return null;
        }
        // Zero at offset 16 means no UTF-16 copy yet; the string is read from the GC handle at
        // offset 8 and copied once.
        if (*(int*)((nint)self + 16) == 0) {
            System.IntPtr unicode = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(StringRootGet((StringRoot*)((nint)self + 8)));
            *(int*)((nint)self + 16) = unicode.ToInt32();
        }
        System.IntPtr stored = new System.IntPtr(*(int*)((nint)self + 16));
        return (char*)stored.ToPointer();
    }
    /// <summary>
    /// Fixed answers for this select tool: a selection set is required, no dynamics are drawn, an
    /// accept point is needed, and element modification always reports ERROR.
    /// </summary>
    internal static unsafe Bentley.Ustn.MstnElementSetTool.UsesSelection BaseCSSelectToolAllowSelection(BaseCSSelectTool* self) {
        return Bentley.Ustn.MstnElementSetTool.UsesSelection.USES_SS_Required;
    }
    internal static unsafe int BaseCSSelectToolOnElementModify(BaseCSSelectTool* self, Bentley.Ustn.Element.EditElemHandle* elHandle) {
        return (int)BentleyStatus.ERROR;
    }
    internal static unsafe bool BaseCSSelectToolWantDynamics(BaseCSSelectTool* self) {
        return false;
    }
    internal static unsafe bool BaseCSSelectToolNeedAcceptPoint(BaseCSSelectTool* self) {
        return true;
    }
    /// <summary>
    /// Default manipulator answers: no control is selected, created, multi-selected, right-clicked
    /// or double-clicked, drawing and cancel do nothing, and the element counts as displayed in
    /// every view.
    /// </summary>
    internal static unsafe bool BaseDimManipulatorOnSelectControl(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* element, Bentley.Ustn.HitPath* hitPath) {
        return false;
    }
    internal static unsafe bool BaseDimManipulatorOnCreateControls(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, DisplayPath* path) {
        return false;
    }
    internal static unsafe bool BaseDimManipulatorOnMultiSelectControls(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* element, Bentley.Ustn.MstnButtonEvent* buttonEvent, SelectionMode mode) {
        return false;
    }
    internal static unsafe bool BaseDimManipulatorOnMultiSelectControls(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* element, Bentley.Ustn.FenceParams* fence, SelectionMode mode) {
        return false;
    }
    internal static unsafe void BaseDimManipulatorOnDraw(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, DisplayPath* path) {
    }
    internal static unsafe bool BaseDimManipulatorIsDisplayedInView(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle) {
        return true;
    }
    internal static unsafe bool BaseDimManipulatorOnRightClick(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev) {
        return false;
    }
    internal static unsafe bool BaseDimManipulatorOnDoubleClick(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev) {
        return false;
    }
    internal static unsafe void BaseDimManipulatorOnModifyCancel(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev) {
    }
    /// <summary>
    /// Fixed answers for the dimension tool: no accept point, no selection set, no drag select, no
    /// dynamics, no AccuSnap, and modification reports ERROR.
    /// </summary>
    internal static unsafe bool DimensionToolNeedAcceptPoint(DimensionTool* self) {
        return false;
    }
    internal static unsafe bool DimensionToolNeedPointForSelection(DimensionTool* self) {
        return false;
    }
    internal static unsafe Bentley.Ustn.MstnElementSetTool.UsesSelection DimensionToolAllowSelection(DimensionTool* self) {
        return Bentley.Ustn.MstnElementSetTool.UsesSelection.USES_SS_None;
    }
    internal static unsafe Bentley.Ustn.MstnElementSetTool.UsesDragSelect DimensionToolAllowDragSelect(DimensionTool* self) {
        return Bentley.Ustn.MstnElementSetTool.UsesDragSelect.USES_DRAGSELECT_None;
    }
    internal static unsafe bool DimensionToolWantDynamics(DimensionTool* self) {
        return false;
    }
    internal static unsafe bool DimensionToolWantAccuSnap(DimensionTool* self) {
        return false;
    }
    internal static unsafe int DimensionToolOnElementModify(DimensionTool* self, Bentley.Ustn.Element.EditElemHandle* element) {
        return (int)BentleyStatus.ERROR;
    }
    /// <summary>
    /// Fixed answers for the replication tool: a selection set is required and an accept point is
    /// needed, while dynamics, AccuSnap and a selection point are off; modification reports ERROR.
    /// </summary>
    internal static unsafe Bentley.Ustn.MstnElementSetTool.UsesSelection ReplicationToolAllowSelection(ReplicationTool* self) {
        return Bentley.Ustn.MstnElementSetTool.UsesSelection.USES_SS_Required;
    }
    internal static unsafe bool ReplicationToolWantDynamics(ReplicationTool* self) {
        return false;
    }
    internal static unsafe bool ReplicationToolWantAccuSnap(ReplicationTool* self) {
        return false;
    }
    internal static unsafe bool ReplicationToolNeedPointForSelection(ReplicationTool* self) {
        return false;
    }
    internal static unsafe bool ReplicationToolNeedAcceptPoint(ReplicationTool* self) {
        return true;
    }
    internal static unsafe int ReplicationToolOnElementModify(ReplicationTool* self, Bentley.Ustn.Element.EditElemHandle* elHandle) {
        return (int)BentleyStatus.ERROR;
    }
    /// <summary>
    /// The ApmWrapper memory is used directly as an APModelingWrapper, so destruction is passed
    /// straight to the wrapper's destructor.
    /// </summary>
    internal static unsafe void ApmWrapperDestruct(ApmWrapper* self) {
        APModelingWrapper_Destruct((Bentley.Ustn.Relationship.APModelingWrapper*)self);
    }
    /// <summary>
    /// Constructs the wrapper in place from a read-only element handle and returns self, in the
    /// manner of a native constructor.
    /// </summary>
    internal static unsafe ApmWrapper* ApmWrapperConstruct(ApmWrapper* self, Bentley.Ustn.Element.ElemHandle* eh) {
        APModelingWrapper_Construct((Bentley.Ustn.Relationship.APModelingWrapper*)self, eh);
        return self;
    }
    /// <summary>
    /// The readOnly flag is passed through; LockApmToolApply passes false so SetEnabled can change
    /// the element.
    /// </summary>
    internal static unsafe ApmWrapper* ApmWrapperConstruct(ApmWrapper* self, Bentley.Ustn.Element.EditElemHandle* eeh, bool readOnly) {
        APModelingWrapper_Construct((Bentley.Ustn.Relationship.APModelingWrapper*)self, eeh, readOnly);
        return self;
    }
    /// <summary>
    /// Fills the dimension vector by asking the node's feature to compute dimensions from its
    /// parameters; it succeeds only if the vector already has entries, the node has at least one
    /// parameter, the feature exists and the computation succeeds.
    /// </summary>
    internal static unsafe bool DimensionsExLoadFromTool(DimensionsEx* self, Bentley.Ustn.Relationship.HistoryNode* history, LocatorEx* locator) {
        Bentley.Ustn.Relationship.NodeParameter* parameter = HistoryNode_GetParameters(history);
        // An empty vector (first pointer equal to last) or a parameter count of zero or less ends
        // the attempt before the feature is fetched.
        if (PointerVectorIsEmpty((std.PointerVector*)self) || NodeParameter_GetCount(parameter) <= 0) {
            return false;
        }
        Bentley.Ustn.Relationship.IAPModeling* tool = HistoryNode_GetFeature(history);
        if (tool == null) {
            return false;
        }
        if (!IAPModeling_ComputeDimensions(tool, parameter, (Bentley.Ustn.Relationship.Locator*)locator, (Bentley.Ustn.Relationship.DimensionVector*)self)) {
            return false;
        }
        *(sbyte*)((nint)locator + 4) = 1;
        return true;
    }
    /// <summary>
    /// The byte at offset 16 decides whether the tool computation is tried first; when it is off or
    /// fails, the dimensions stored in the history node are used.
    /// </summary>
    internal static unsafe bool DimensionsExLoad(DimensionsEx* self, Bentley.Ustn.Relationship.HistoryNode* history, LocatorEx* locator) {
        bool loaded = false;
        if (*(byte*)((nint)self + 16) != 0) {
            loaded = DimensionsExLoadFromTool(self, history, locator);
        }
        if (!loaded) {
            loaded = DimensionsExLoadFromHistory(self, history);
        }
        // Every dimension's modified mark is cleared whether or not either load succeeded, so a
        // later edit starts from an unmodified state.
        DimensionsExClearModified(self);
        return loaded;
    }
    internal static unsafe bool DimensionsExLoadFromHistory(DimensionsEx* self, Bentley.Ustn.Relationship.HistoryNode* history) {
        return Bentley.Ustn.Relationship.HistoryNode.GetDimensions(history, (Bentley.Ustn.Relationship.DimensionVector*)self);
    }
    /// <summary>
    /// Walks every entry of the vector by index and sets its modified mark to false; an empty
    /// vector does nothing.
    /// </summary>
    internal static unsafe void DimensionsExClearModified(DimensionsEx* self) {
        Bentley.Ustn.Relationship.DimensionVector* dimensions = (Bentley.Ustn.Relationship.DimensionVector*)self;
        int count = Bentley.Ustn.Relationship.DimensionVector.GetCount(dimensions);
        for (int index = 0; index < count; index++) {
            Bentley.Ustn.Relationship.DisplayDimension.SetModified(Bentley.Ustn.Relationship.DimensionVector.GetAt(dimensions, index), false);
        }
    }
    /// <summary>
    /// Runs only the locator destructor; the memory itself is released by
    /// LocatorExDeletingDestructor when asked.
    /// </summary>
    internal static unsafe void LocatorExDestruct(LocatorEx* self) {
        Locator_Destruct((Bentley.Ustn.Relationship.Locator*)self);
    }
    /// <summary>
    /// Clears the changed byte at offset 4 before filling the locator from the wrapper, and reports
    /// success when the native call returns 0.
    /// </summary>
    internal static unsafe bool LocatorExLoad(LocatorEx* self, ApmWrapper* wrapper) {
        *(sbyte*)((nint)self + 4) = 0;
        return APModelingWrapper_GetLocator((Bentley.Ustn.Relationship.APModelingWrapper*)wrapper, (Bentley.Ustn.Relationship.Locator*)self) == 0;
    }
    /// <summary>
    /// Each setter forwards to the locator and then sets the changed byte at offset 4, which
    /// LocatorExLoad resets to 0.
    /// </summary>
    internal static unsafe void LocatorExSetPath(LocatorEx* self, Bentley.Ustn.Element.PersistentElementPath* path) {
        Locator_SetBaseCS((Bentley.Ustn.Relationship.Locator*)self, path);
        *(sbyte*)((nint)self + 4) = 1;
    }
    internal static unsafe void LocatorExSetTransform(LocatorEx* self, transform* trans) {
        Locator_SetTransform((Bentley.Ustn.Relationship.Locator*)self, trans);
        *(sbyte*)((nint)self + 4) = 1;
    }
    /// <summary>
    /// Sets translation, rotation and scale from three variants in one call; the changed byte is
    /// set just as in the other setters.
    /// </summary>
    internal static unsafe void LocatorExSetTransform(LocatorEx* self, Bentley.Ustn.Relationship.MSVariant* trans, Bentley.Ustn.Relationship.MSVariant* rotation, Bentley.Ustn.Relationship.MSVariant* scale) {
        Locator_SetData((Bentley.Ustn.Relationship.Locator*)self, trans, rotation, scale);
        *(sbyte*)((nint)self + 4) = 1;
    }
    /// <summary>
    /// Reads the property data rooted at offset 40 and returns its Name, or an empty string when
    /// there is no data or no name.
    /// </summary>
    internal static unsafe string MSVariantExGetName(MSVariantEx* self) {
        PropertyDataRoot* data = (PropertyDataRoot*)((nint)self + 40);
        if (PropertyDataRootGet(data) != null && PropertyDataRootGet(data).Name != null) {
            return PropertyDataRootGet(data).Name;
        }
        return string.Empty;
    }
    /// <summary>
    /// Returns null when no property data is rooted; callers pass that result on to
    /// DataOptionUtil.IsValidValue.
    /// </summary>
    internal static unsafe IDataOption MSVariantExGetDataOption(MSVariantEx* self) {
        PropertyDataRoot* data = (PropertyDataRoot*)((nint)self + 40);
        if (PropertyDataRootGet(data) != null) {
            return PropertyDataRootGet(data).DataOption;
        }
        return null;
    }
    /// <summary>
    /// Uses the model of the element behind the property data; when there is no data or no element,
    /// the active model is used instead.
    /// </summary>
    internal static unsafe Bentley.Internal.MicroStation.ModelReference MSVariantExGetModelRef(MSVariantEx* self) {
        ElementEx element = PropertyDataRootGet((PropertyDataRoot*)((nint)self + 40)) != null ? PropertyDataRootGet((PropertyDataRoot*)((nint)self + 40)).Element : null;
        if (null != element) {
            return element.ModelRef;
        }
        return Bentley.Internal.MicroStation.ModelReference.Active;
    }
    /// <summary>
    /// Builds the expression text for a 3D value, or an empty string when every part is a plain
    /// number.
    /// </summary>
    internal static unsafe string MSVariantExFormatDouble3d(MSVariantEx* self, Double3d value) {
        if (value is null) {
            return string.Empty;
        }
        // A whole-value expression in StringFor3d takes precedence over the per-component strings
        // and is returned unchanged.
        if (!string.IsNullOrEmpty(value.StringFor3d) && !StringFormatter.IsDoubleString(value.StringFor3d, MSVariant_GetType((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self))) {
            return value.StringFor3d;
        }
        // A component counts as an expression when its text is not empty and does not parse as a
        // number of the variant's type in the chosen model.
        bool xIsExpression = !string.IsNullOrEmpty(value.StringValue[0]) && !StringFormatter.IsDoubleString(value.StringValue[0], MSVariant_GetType((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self));
        bool yIsExpression = !string.IsNullOrEmpty(value.StringValue[1]) && !StringFormatter.IsDoubleString(value.StringValue[1], MSVariant_GetType((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self));
        bool zIsExpression = !string.IsNullOrEmpty(value.StringValue[2]) && !StringFormatter.IsDoubleString(value.StringValue[2], MSVariant_GetType((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self));
        // Nothing to keep as an expression, so the caller gets an empty string and can store the
        // point as numbers.
        if (!xIsExpression && !yIsExpression && !zIsExpression) {
            return string.Empty;
        }
        // Plain components are written with round-trip format and the invariant culture, so a
        // value like 1.5 stays "1.5" and no decimal comma clashes with the separator. For
        // StringValue {"w", "", ""} and NativeValue {1, 2.5, 3} the result is "w,2.5,3".
        string x = xIsExpression ? value.StringValue[0] : value.NativeValue[0].ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        string y = yIsExpression ? value.StringValue[1] : value.NativeValue[1].ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        string z = zIsExpression ? value.StringValue[2] : value.NativeValue[2].ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        string separator = ",";
        return x + separator + y + separator + z;
    }
    /// <summary>
    /// Fills value with the expression text or formatted value and with the number; returns false
    /// for a null value or a failed evaluation.
    /// </summary>
    internal static unsafe bool MSVariantExGetDouble(MSVariantEx* self, DoubleEx value, bool outputErrorMsg) {
        if (value is null) {
            return false;
        }
        int status = 0;
        // An expression is evaluated first so that the number read afterwards is its current
        // result.
        if (MSVariant_IsExpression((Bentley.Ustn.Relationship.MSVariant*)self)) {
            status = MSVariantExEvaluate(self);
            string expression = new string(MSVariant_GetExpression((Bentley.Ustn.Relationship.MSVariant*)self));
            value.StringValue = expression;
            // A failed evaluation is reported (when asked) but the text and number are still
            // written into value.
            if (status != 0) {
                MSVariantExOutputError(self, expression, status, outputErrorMsg);
            }
        } else {
            // Without an expression the text shown is the value formatted for its type and model.
            value.StringValue = MSVariantExFormatValue(self);
        }
        // Read after evaluation in both branches, so NativeValue holds the evaluated result even
        // when evaluation failed and left the previous number.
        value.NativeValue = MSVariant_GetDouble((Bentley.Ustn.Relationship.MSVariant*)self);
        return status == 0;
    }
    /// <summary>
    /// Same flow as MSVariantExGetDouble, but the number is read with MSVariant_GetInt.
    /// </summary>
    internal static unsafe bool MSVariantExGetInt32(MSVariantEx* self, Int32Ex value, bool outputErrorMsg) {
        if (value is null) {
            return false;
        }
        int status = 0;
        if (MSVariant_IsExpression((Bentley.Ustn.Relationship.MSVariant*)self)) {
            status = MSVariantExEvaluate(self);
            string expression = new string(MSVariant_GetExpression((Bentley.Ustn.Relationship.MSVariant*)self));
            value.StringValue = expression;
            if (status != 0) {
                MSVariantExOutputError(self, expression, status, outputErrorMsg);
            }
        } else {
            value.StringValue = MSVariantExFormatValue(self);
        }
        value.NativeValue = MSVariant_GetInt((Bentley.Ustn.Relationship.MSVariant*)self);
        return status == 0;
    }
    /// <summary>
    /// Fills a Double3d with the evaluated components plus any expression text, split per component
    /// where the expression has commas.
    /// </summary>
    internal static unsafe bool MSVariantExGetDouble3d(MSVariantEx* self, Double3d value, bool outputErrorMsg) {
        if (value is null) {
            return false;
        }
        int status = 0;
        if (MSVariant_IsExpression((Bentley.Ustn.Relationship.MSVariant*)self)) {
            status = MSVariantExEvaluate(self);
            string expression = new string(MSVariant_GetExpression((Bentley.Ustn.Relationship.MSVariant*)self));
            // A text without commas yields one part and becomes a whole-value expression; with
            // commas, each part that is not a plain number is kept as that component's expression.
            string[] parts = expression.Split(new char[] { ',' });
            if (parts.Length == 1) {
                value.StringFor3d = parts[0].Trim();
            } else {
                // Parts past the third are ignored. For "a, 2, b" StringValue[0] becomes "a",
                // StringValue[2] becomes "b", and StringValue[1] is left as it was.
                for (int index = 0; index < parts.Length && index < 3; index++) {
                    string part = parts[index].Trim();
                    if (!StringFormatter.IsDoubleString(part, MSVariant_GetType((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self))) {
                        value.StringValue[index] = part;
                    }
                }
            }
            // Components are read after evaluation and then formatted for the variant's type and
            // model.
            MSVariantExGetComponents(self, value);
            StringFormatter.FormatDouble3d(value, MSVariant_GetType((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self));
            if (status != 0) {
                // The error message shows the whole 3D value as text rather than the raw
                // expression.
                MSVariantExOutputError(self, value.ToString(), status, outputErrorMsg);
            }
        } else {
            MSVariantExGetComponents(self, value);
            StringFormatter.FormatDouble3d(value, MSVariant_GetType((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self));
        }
        return status == 0;
    }
    /// <summary>
    /// Parses text by the variant's current type and stores it through the matching setter; unknown
    /// types return false and leave the variant unchanged.
    /// </summary>
    internal static unsafe bool MSVariantExSetFromString(MSVariantEx* self, string stringValue, bool outputErrorMsg) {
        switch (MSVariant_GetType((Bentley.Ustn.Relationship.MSVariant*)self)) {
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_BOOLEAN: {
                // Boolean text is stored directly, with no expression or range check, and always
                // reports success.
                bool flag = StringFormatter.BooleanFromString(stringValue);
                MSVariant_SetBoolean((Bentley.Ustn.Relationship.MSVariant*)self, flag);
                return true;
            }
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_INTEGER: {
                // The original text stays in StringValue, so MSVariantExSetNumber can still store
                // it as an expression when it is not a plain integer.
                Int32Ex integer = new Int32Ex(0, stringValue);
                integer.NativeValue = StringFormatter.Int32FromString(stringValue);
                return MSVariantExSetInt32(self, integer, outputErrorMsg);
            }
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_DOUBLE: {
                DoubleEx number = new DoubleEx(0d, stringValue);
                number.NativeValue = StringFormatter.DoubleFromString(stringValue);
                return MSVariantExSetDouble(self, number, outputErrorMsg);
            }
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_DISTANCE: {
                DoubleEx distance = new DoubleEx(0d, stringValue);
                // Distance and angle text is parsed with the model's units, so the same text can
                // give different numbers in different models.
                distance.NativeValue = StringFormatter.DistanceFromString(stringValue, MSVariantExGetModelRef(self));
                return MSVariantExSetDouble(self, distance, outputErrorMsg);
            }
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_ANGLE: {
                DoubleEx angle = new DoubleEx(0d, stringValue);
                angle.NativeValue = StringFormatter.AngleFromString(stringValue, MSVariantExGetModelRef(self));
                return MSVariantExSetDouble(self, angle, outputErrorMsg);
            }
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_POINT:
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_VECTOR:
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_DPOINT3D: {
                // Point, vector and 3D types share one path through Double3d and
                // MSVariantExSetDouble3d.
                Double3d point = new Double3d(stringValue);
                StringFormatter.FormatDouble3d(point, MSVariant_GetType((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self));
                return MSVariantExSetDouble3d(self, point, outputErrorMsg);
            }
            default:
                return false;
        }
    }
    /// <summary>
    /// Returns the raw expression when isEvaluate is false; otherwise evaluates it and returns the
    /// formatted result.
    /// </summary>
    internal static unsafe string MSVariantExGetStringValue(MSVariantEx* self, bool isEvaluate, bool outputErrorMsg) {
        if (MSVariant_IsExpression((Bentley.Ustn.Relationship.MSVariant*)self)) {
            string expression = new string(MSVariant_GetExpression((Bentley.Ustn.Relationship.MSVariant*)self));
            if (!isEvaluate) {
                return expression;
            }
            // A failed evaluation is reported, but the formatted value is returned anyway, as it
            // stands after the attempt.
            int status = MSVariantExEvaluate(self);
            if (status != 0) {
                MSVariantExOutputError(self, expression, status, outputErrorMsg);
            }
        }
        // Plain values and evaluated expressions both end up here, so the text always follows the
        // type and model rules.
        return MSVariantExFormatValue(self);
    }
    // a copy of the value of the property data, which it keeps a root of
    internal static unsafe MSVariantEx* MSVariantExConstruct(MSVariantEx* self, IPropertyData data) {
        *self = default(MSVariantEx);
        // The struct is zeroed just before this, so the slot at offset 40 holds 0 and GCRootSet
        // has no stale handle to free.
        GCRootSet((int*)((nint)self + 40), data);
        // With null data the variant stays in its zeroed state and later lookups fall back to the
        // active model and no data option.
        if (data != null) {
            data.GetVariant((Bentley.Ustn.Relationship.MSVariant*)self);
        }
        return self;
    }
    /// <summary>
    /// Releases the GC handle at offset 40 before clearing the variant, so each
    /// MSVariantExConstruct must be paired with this call to avoid keeping the property data alive.
    /// </summary>
    internal static unsafe void MSVariantExDestruct(MSVariantEx* self) {
        GCRootSet((int*)((nint)self + 40), null);
        Bentley.Ustn.Relationship.MSVariant.Clear((Bentley.Ustn.Relationship.MSVariant*)self);
    }
    /// <summary>
    /// Evaluates the variant against the native element of the property data, or against no element
    /// when there is no data or no element; a return of 0 means success.
    /// </summary>
    internal static unsafe int MSVariantExEvaluate(MSVariantEx* self) {
        PropertyDataRoot* data = (PropertyDataRoot*)((nint)self + 40);
        ElementEx element = PropertyDataRootGet(data) != null ? PropertyDataRootGet(data).Element : null;
        return Bentley.Ustn.Relationship.MSVariant.Evaluate((Bentley.Ustn.Relationship.MSVariant*)self, null != element ? element.Element : null);
    }
    /// <summary>
    /// Does nothing unless outputErrorMsg is set. For example, with name "Width", expression "a+b"
    /// and the out-of-range status 256 the message ends in ": Width = a+b (256)".
    /// </summary>
    internal static unsafe void MSVariantExOutputError(MSVariantEx* self, string expression, int status, bool outputErrorMsg) {
        if (!outputErrorMsg) {
            return;
        }
        string message = APModelingInfoApp.Instance.GetLocalizedString("TXT_InvalidString");
        mdlOutput_error(message + ": " + MSVariantExGetName(self) + " = " + expression + " (" + status + ")");
    }
    /// <summary>
    /// Formats the current value by its type, using the model from MSVariantExGetModelRef for
    /// distances, angles and points.
    /// </summary>
    internal static unsafe string MSVariantExFormatValue(MSVariantEx* self) {
        Bentley.Ustn.Relationship.MSVariant* var = (Bentley.Ustn.Relationship.MSVariant*)self;
        Bentley.Internal.MicroStation.ModelReference modelRef = MSVariantExGetModelRef(self);
        switch (MSVariant_GetType(var)) {
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_BOOLEAN:
                // A boolean is stored as an integer; any nonzero value counts as true.
                return StringFormatter.BooleanToString(MSVariant_GetInt(var) != 0);
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_INTEGER:
            // Array sizes and element types are shown as plain integers.
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.ArraySize:
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.Element:
                return StringFormatter.Int32ToString(MSVariant_GetInt(var));
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_DOUBLE:
                return StringFormatter.DoubleToString(MSVariant_GetDouble(var));
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_DISTANCE:
                return StringFormatter.DistanceToString(MSVariant_GetDouble(var), modelRef);
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_ANGLE:
                return StringFormatter.AngleToString(MSVariant_GetDouble(var), modelRef);
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_POINT:
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_VECTOR:
            // Points go through a temporary Double3d so they follow the same per-type formatting
            // as MSVariantExGetDouble3d.
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_DPOINT3D: {
                Double3d point = new Double3d();
                MSVariantExGetComponents(self, point);
                StringFormatter.FormatDouble3d(point, MSVariant_GetType(var), modelRef);
                return point.ToString();
            }
            default:
                // Any other type falls back to the variant's own string form.
                return var->GetString();
        }
    }
    /// <summary>
    /// Copies only the three numeric components; StringValue and StringFor3d of value are left
    /// untouched.
    /// </summary>
    internal static unsafe void MSVariantExGetComponents(MSVariantEx* self, Double3d value) {
        for (int index = 0; index < 3; index++) {
            value.NativeValue[index] = ((Bentley.Ustn.Relationship.MSVariant*)self)->GetComponent(index);
        }
    }
    /// <summary>
    /// Both number setters share MSVariantExSetNumber; a null value returns false without touching
    /// the variant.
    /// </summary>
    internal static unsafe bool MSVariantExSetDouble(MSVariantEx* self, DoubleEx value, bool outputErrorMsg) {
        return !(value is null) && MSVariantExSetNumber(self, value.StringValue, value.NativeValue, outputErrorMsg);
    }
    internal static unsafe bool MSVariantExSetInt32(MSVariantEx* self, Int32Ex value, bool outputErrorMsg) {
        return !(value is null) && MSVariantExSetNumber(self, value.StringValue, value.NativeValue, outputErrorMsg);
    }
    // the text as an expression, or else the number within the option's range
    internal static unsafe bool MSVariantExSetNumber(MSVariantEx* self, string text, double number, bool outputErrorMsg) {
        // Expression text skips the range check here; MSVariantExSetExpression checks the range
        // after evaluation instead.
        if (MSVariantExIsExpression(self, text)) {
            return MSVariantExSetExpression(self, text, outputErrorMsg);
        }
        // A number outside the option's range is reported with status 256 and leaves the variant
        // unchanged.
        if (!DataOptionUtil.IsValidValue(number, MSVariantExGetDataOption(self))) {
            MSVariantExOutputError(self, text, MSVariantExOutOfRange, outputErrorMsg);
            return false;
        }
        ((Bentley.Ustn.Relationship.MSVariant*)self)->SetDouble(number);
        return true;
    }
    /// <summary>
    /// Writes a 3D value as one expression, a per-component expression joined by commas, or a plain
    /// point.
    /// </summary>
    internal static unsafe bool MSVariantExSetDouble3d(MSVariantEx* self, Double3d value, bool outputErrorMsg) {
        if (value is null) {
            return false;
        }
        // A non-empty StringFor3d replaces everything, and the per-component strings are ignored.
        if (!string.IsNullOrEmpty(value.StringFor3d)) {
            return MSVariantExSetExpression(self, value.StringFor3d, outputErrorMsg);
        }
        bool isExpression = false;
        string[] parts = new string[3];
        for (int index = 0; index < 3; index++) {
            // isExpression becomes true if any component is an expression; all three parts are
            // still built so they can be joined.
            isExpression = MSVariantExIsExpression(self, value.StringValue[index]) || isExpression;
            parts[index] = MSVariantExIsExpression(self, value.StringValue[index]) ? value.StringValue[index] : value.NativeValue[index].ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        }
        if (isExpression) {
            // For components {"w", 2, 3} the stored expression is "w,2,3"; numbers use round-trip
            // invariant text as in MSVariantExFormatDouble3d.
            return MSVariantExSetExpression(self, string.Join(",", parts), outputErrorMsg);
        }
        ((Bentley.Ustn.Relationship.MSVariant*)self)->SetPoint(value.NativeValue[0], value.NativeValue[1], value.NativeValue[2]);
        return true;
    }
    // the status of a value outside the data option's range
    internal const int MSVariantExOutOfRange = 0x100;
    // one component of a point, vector or rotation
    internal static unsafe DoubleEx MSVariantExGetComponent(MSVariantEx* self, int index) {
        // Reads the whole value without error output and returns the requested component through
        // the Double3d indexer.
        Double3d value = new Double3d();
        MSVariantExGetDouble3d(self, value, false);
        return value[index];
    }
    // one component of a point, vector or rotation changed, or the whole given as one expression
    internal static unsafe bool MSVariantExSetComponent(MSVariantEx* self, int index, DoubleEx component, bool outputErrorMsg) {
        Double3d value = new Double3d();
        // Starting from the current value keeps the other components' numbers and expression
        // texts.
        MSVariantExGetDouble3d(self, value, false);
        // The component's StringFor3d is copied over the whole value's; when it is not empty,
        // MSVariantExSetDouble3d stores it as the whole expression and the per-component data is
        // not used.
        value.StringFor3d = component.StringFor3d;
        value.NativeValue[index] = component.NativeValue;
        value.StringValue[index] = component.StringValue;
        return MSVariantExSetDouble3d(self, value, outputErrorMsg);
    }
    // the text of the value of the property data, or of its expression (empty when it has none)
    internal static unsafe string MSVariantExGetDataText(IPropertyData data, bool expression) {
        MSVariantEx variant;
        // Works on a stack variant built from the data; it is destructed before returning so its
        // GC handle is released.
        MSVariantExConstruct(&variant, data);
        Bentley.Ustn.Relationship.MSVariant* var = (Bentley.Ustn.Relationship.MSVariant*)&variant;
        string text = !expression ? MSVariantExFormatValue(&variant) : MSVariant_IsExpression(var) ? new string(MSVariant_GetExpression(var)) : string.Empty;
        MSVariantExDestruct(&variant);
        return text;
    }
    // a text that is not a value of the variant's type
    internal static unsafe bool MSVariantExIsExpression(MSVariantEx* self, string text) {
        // Empty or null text is never an expression; any other text that does not parse for the
        // type and model is treated as one.
        return !string.IsNullOrEmpty(text) && !StringFormatter.IsDoubleString(text, MSVariant_GetType((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self));
    }
    // the expression replaces the value if it evaluates within the option's range; otherwise the variant stays as it was
    internal static unsafe bool MSVariantExSetExpression(MSVariantEx* self, string expression, bool outputErrorMsg) {
        Bentley.Ustn.Relationship.MSVariant* var = (Bentley.Ustn.Relationship.MSVariant*)self;
        // A duplicate of the current state is kept so a failed or out-of-range expression can be
        // rolled back.
        Bentley.Ustn.Relationship.MSVariant* previous = Bentley.Ustn.Relationship.MSVariant.Duplicate(var);
        var->SetExpression(expression);
        int status = MSVariantExEvaluate(self);
        // The range check applies only to scalar types; point, vector and 3D values are accepted
        // once they evaluate.
        if (status == 0 && MSVariant_GetType(var) != Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_POINT && MSVariant_GetType(var) != Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_VECTOR && MSVariant_GetType(var) != Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_DPOINT3D
            && !DataOptionUtil.IsValidValue(MSVariant_GetDouble(var), MSVariantExGetDataOption(self))) {
            status = MSVariantExOutOfRange;
        }
        if (status != 0) {
            MSVariantExOutputError(self, expression, status, outputErrorMsg);
            // On failure the saved state is copied back, so the variant keeps its earlier value
            // and expression.
            Bentley.Ustn.Relationship.MSVariant.Copy(var, previous);
        }
        // The duplicate is freed on both success and failure.
        Bentley.Ustn.Relationship.MSVariant.Free(previous);
        return status == 0;
    }
    /// <summary>
    /// Destructs the locator and, when bit 0 of flags is set, also frees its memory; self is
    /// returned in both cases.
    /// </summary>
    internal static unsafe void* LocatorExDeletingDestructor(LocatorEx* self, uint flags) {
        Locator_Destruct((Bentley.Ustn.Relationship.Locator*)self);
        if ((flags & 1u) != 0u) {
            delete((void*)self);
        }
        return (void*)self;
    }
    /// <summary>
    /// Same contract as LocatorExDeletingDestructor, applied to the dimension vector.
    /// </summary>
    internal static unsafe void* DimensionsExDeletingDestructor(DimensionsEx* self, uint flags) {
        DimensionVector_Destruct((Bentley.Ustn.Relationship.DimensionVector*)self);
        if ((flags & 1u) != 0u) {
            delete((void*)self);
        }
        return (void*)self;
    }
    internal static unsafe void DimensionsExDestruct(DimensionsEx* self) {
        DimensionVector_Destruct((Bentley.Ustn.Relationship.DimensionVector*)self);
    }
    /// <summary>
    /// Both tool events are turned into ToolEventArgs with the tool name copied from the native
    /// string and passed to the application's OnToolChanged.
    /// </summary>
    internal static unsafe void ToolEventManagerOnToolLoaded(ToolEventManager* self, sbyte* toolName, Bentley.Ustn.Relationship.IAPModeling* pTool) {
        ToolEventArgs args = new ToolEventArgs(pTool, new string(toolName), ToolAction.Loaded);
        APModelingInfoApp.Instance.OnToolChanged(args);
    }
    internal static unsafe void ToolEventManagerOnToolUnloaded(ToolEventManager* self, sbyte* toolName, Bentley.Ustn.Relationship.IAPModeling* pTool) {
        ToolEventArgs args = new ToolEventArgs(pTool, new string(toolName), ToolAction.Unloaded);
        APModelingInfoApp.Instance.OnToolChanged(args);
    }
    /// <summary>
    /// Registers two listeners that capture the manager's address, and keeps the loaded delegate
    /// reachable through a GCHandle stored at offset 0.
    /// </summary>
    internal static unsafe ToolEventManager* ToolEventManagerConstruct(ToolEventManager* self) {
        nint manager = (nint)self;
        // The address is captured as nint because a pointer can't be captured by a lambda.
        Bentley.Ustn.Relationship.IAPModeling.ToolEventHandler loaded = (toolName, pTool) => ToolEventManagerOnToolLoaded((ToolEventManager*)manager, toolName, pTool);
        Bentley.Ustn.Relationship.IAPModeling.AddToolListener(loaded, (toolName, pTool) => ToolEventManagerOnToolUnloaded((ToolEventManager*)manager, toolName, pTool));
        *(int*)self = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(loaded)).ToInt32();
        return self;
    }
    internal static unsafe void ToolEventManagerDestruct(ToolEventManager* self) {
        // Recovers the delegate stored at construction so that the same instance is passed to
        // RemoveToolListener, then frees the handle.
        System.Runtime.InteropServices.GCHandle listener = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(int*)self));
        Bentley.Ustn.Relationship.IAPModeling.RemoveToolListener((Bentley.Ustn.Relationship.IAPModeling.ToolEventHandler)listener.Target);
        listener.Free();
    }
    /// <summary>
    /// Fixed answers for the modify tool: no accept point, no selection point, no AccuSnap, no
    /// selection set, no drag select, dynamics on, and every element accepted.
    /// </summary>
    internal static unsafe bool ModifyApmToolNeedAcceptPoint(ModifyApmTool* self) {
        return false;
    }
    internal static unsafe bool ModifyApmToolNeedPointForSelection(ModifyApmTool* self) {
        return false;
    }
    internal static unsafe bool ModifyApmToolWantAccuSnap(ModifyApmTool* self) {
        return false;
    }
    internal static unsafe Bentley.Ustn.MstnElementSetTool.UsesSelection ModifyApmToolAllowSelection(ModifyApmTool* self) {
        return Bentley.Ustn.MstnElementSetTool.UsesSelection.USES_SS_None;
    }
    internal static unsafe Bentley.Ustn.MstnElementSetTool.UsesDragSelect ModifyApmToolAllowDragSelect(ModifyApmTool* self) {
        return Bentley.Ustn.MstnElementSetTool.UsesDragSelect.USES_DRAGSELECT_None;
    }
    internal static unsafe bool ModifyApmToolWantDynamics(ModifyApmTool* self) {
        return true;
    }
    internal static unsafe bool ModifyApmToolIsElementValid(ModifyApmTool* self, Bentley.Ustn.Element.ElemHandle* eh, sbyte* cantAcceptReason) {
        return true;
    }
    /// <summary>
    /// Clears the shared reset flag before the base data-button handling, so code run during that
    /// call sees the last button as a data button.
    /// </summary>
    internal static unsafe bool ModifyApmToolOnDataButton(ModifyApmTool* self, Bentley.Ustn.MstnButtonEvent* ev, bool isDynamics) {
        ModifyApmToolSetReset(false);
        return MstnElementSetTool_OnDataButton((Bentley.Ustn.MstnElementSetTool*)self, ev, isDynamics);
    }
    /// <summary>
    /// Sets the shared reset flag before the base reset handling.
    /// </summary>
    internal static unsafe bool ModifyApmToolOnResetButton(ModifyApmTool* self, Bentley.Ustn.MstnButtonEvent* ev) {
        ModifyApmToolSetReset(true);
        return MstnElementSetTool_OnResetButton((Bentley.Ustn.MstnElementSetTool*)self, ev);
    }
    /// <summary>
    /// Disposes the form whose handle sits at offset 260, frees that handle, and then runs the base
    /// tool cleanup.
    /// </summary>
    internal static unsafe void LockApmToolOnCleanup(LockApmTool* self) {
        System.Runtime.InteropServices.GCHandle formHandle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr(*(int*)((nint)self + 260));
        if (formHandle.Target != null) {
            System.IDisposable disposable = (System.IDisposable)formHandle.Target;
            if (disposable != null) {
                disposable.Dispose();
            }
            formHandle.Target = null;
        }
        // The handle is freed even when the form was already gone, since it was allocated at
        // construction regardless.
        formHandle.Free();
        MstnTool_Cleanup((Bentley.Ustn.MstnTool*)self);
    }
    /// <summary>
    /// Restarts by installing a fresh tool of the same kind, copying the lock flag from offset 256.
    /// </summary>
    internal static unsafe void LockApmToolOnRestartTool(LockApmTool* self) {
        // 264 bytes cover the lock byte at 256 and the 4-byte form handle at 260.
        LockApmTool* memory = (LockApmTool*)@new(264u);
        LockApmTool* tool;
        bool constructed = false;
        try {
            tool = memory != null ? LockApmToolConstruct(memory, *(byte*)((nint)self + 256) != 0) : null;
            constructed = true;
        } finally {
            // If the construction throws, the raw memory is released so nothing is left allocated.
            if (!constructed) {
                delete((void*)memory);
            }
        }
        MstnTool_Install((Bentley.Ustn.MstnTool*)tool);
    }
    /// <summary>
    /// Called with the pointer shifted by 108 bytes, so offset 152 here is offset 260 of the tool:
    /// 108 + 152 = 260, the same form handle slot.
    /// </summary>
    internal static unsafe int LockApmToolOnElementModify(LockApmTool* self, Bentley.Ustn.Element.EditElemHandle* eeh) {
        System.Runtime.InteropServices.GCHandle formHandle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr(*(int*)((nint)self + 152));
        if (formHandle.Target == null || !ElemHandle_IsValid((Bentley.Ustn.Element.ElemHandle*)eeh)) {
            return (int)BentleyStatus.ERROR;
        }
        // Subtracting 108 undoes the shift added in LockApmToolConstruct to get back to the tool's
        // start.
        LockApmTool* tool = (LockApmTool*)((nint)self - 108);
        int status = (int)BentleyStatus.ERROR;
        // Only the picked element's result decides the returned status; children and parents are
        // written on their own, and their results are not returned.
        if (((LockApmForm)formHandle.Target).IsSelectedChecked) {
            status = (int)(LockApmToolProcessSelected(tool, eeh) ? BentleyStatus.SUCCESS : BentleyStatus.ERROR);
        }
        if (((LockApmForm)formHandle.Target).IsChildrenChecked) {
            LockApmToolProcessChildren(tool, eeh);
        }
        if (((LockApmForm)formHandle.Target).IsParentsChecked) {
            LockApmToolProcessParents(tool, eeh);
        }
        return status;
    }
    /// <summary>
    /// Accepts an element when any checked option finds something to change: the element itself,
    /// one of its children, or one of its parents.
    /// </summary>
    internal static unsafe bool LockApmToolIsElementValid(LockApmTool* self, Bentley.Ustn.Element.ElemHandle* eh, sbyte* cantAcceptReason) {
        System.Runtime.InteropServices.GCHandle formHandle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr(*(int*)((nint)self + 260));
        if (formHandle.Target == null || !ElemHandle_IsValid(eh)) {
            return false;
        }
        if (((LockApmForm)formHandle.Target).IsSelectedChecked && LockApmToolIsSelectedValid(self, eh)) {
            return true;
        }
        if (((LockApmForm)formHandle.Target).IsChildrenChecked && LockApmToolIsChildrenValid(self, eh)) {
            return true;
        }
        if (((LockApmForm)formHandle.Target).IsParentsChecked && LockApmToolIsParentsValid(self, eh)) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Changes the picked element only when it is a valid APM element, leaving the write to the
    /// caller's edit handle.
    /// </summary>
    internal static unsafe bool LockApmToolProcessSelected(LockApmTool* self, Bentley.Ustn.Element.EditElemHandle* eeh) {
        if (ElemHandle_IsValid((Bentley.Ustn.Element.ElemHandle*)eeh) && ElemHandle_IsApm((Bentley.Ustn.Element.ElemHandle*)eeh)) {
            return LockApmToolApply(self, eeh);
        }
        return false;
    }
    internal static unsafe bool LockApmToolIsSelectedValid(LockApmTool* self, Bentley.Ustn.Element.ElemHandle* eh) {
        if (ElemHandle_IsValid(eh) && ElemHandle_IsApm(eh)) {
            return LockApmToolIsValid(self, eh);
        }
        return false;
    }
    /// <summary>
    /// Builds the element set tool with callbacks that capture the tool address, stores the lock
    /// flag at offset 256, and shows the option form.
    /// </summary>
    internal static unsafe LockApmTool* LockApmToolConstruct(LockApmTool* self, bool isLock) {
        nint tool = (nint)self;
        Bentley.Ustn.ToolCallbacks callbacks = new Bentley.Ustn.ToolCallbacks();
        callbacks.IsElementValid = (eh, cantAcceptReason) => LockApmToolIsElementValid((LockApmTool*)tool, eh, cantAcceptReason);
        // The modify callback is given the address plus 108, which LockApmToolOnElementModify
        // undoes; its form offset 152 is chosen to match.
        callbacks.OnElementModify = eeh => LockApmToolOnElementModify((LockApmTool*)(tool + 108), eeh);
        callbacks.OnCleanup = () => LockApmToolOnCleanup((LockApmTool*)tool);
        callbacks.OnRestartTool = () => LockApmToolOnRestartTool((LockApmTool*)tool);
        Bentley.Ustn.MstnElementSetTool.Construct((Bentley.Ustn.MstnElementSetTool*)self, callbacks);
        *(byte*)((nint)self + 256) = (byte)(isLock ? 1 : 0);
        // The form is shown immediately and kept alive by a GCHandle at offset 260 until
        // LockApmToolOnCleanup frees it.
        LockApmForm form = new LockApmForm();
        form.Show();
        *(int*)((nint)self + 260) = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(form)).ToInt32();
        return self;
    }
    /// <summary>
    /// Opens a writable wrapper and sets enabled to the opposite of the lock flag, so locking
    /// disables and unlocking enables; a native return of 0 counts as done.
    /// </summary>
    internal static unsafe bool LockApmToolApply(LockApmTool* self, Bentley.Ustn.Element.EditElemHandle* eeh) {
        ApmWrapper wrapper;
        ApmWrapperConstruct(&wrapper, eeh, false);
        bool done = Bentley.Ustn.Relationship.APModelingWrapper.SetEnabled((Bentley.Ustn.Relationship.APModelingWrapper*)&wrapper, *(byte*)((nint)self + 256) == 0) == 0;
        ApmWrapperDestruct(&wrapper);
        return done;
    }
    /// <summary>
    /// Each child is locked or unlocked and written separately; a failure on one child doesn't stop
    /// the others.
    /// </summary>
    internal static unsafe void LockApmToolProcessChildren(LockApmTool* self, Bentley.Ustn.Element.EditElemHandle* eeh) {
        foreach (Bentley.Internal.MicroStation.Elements.Element child in Bentley.Ustn.Relationship.APModelingWrapper.GetChildren((Bentley.Ustn.Element.ElemHandle*)eeh)) {
            LockApmToolProcessElement(self, child);
        }
    }
    internal static unsafe void LockApmToolProcessParents(LockApmTool* self, Bentley.Ustn.Element.EditElemHandle* eeh) {
        foreach (Bentley.Internal.MicroStation.Elements.Element parent in Bentley.Ustn.Relationship.APModelingWrapper.GetParents((Bentley.Ustn.Element.ElemHandle*)eeh)) {
            LockApmToolProcessElement(self, parent);
        }
    }
    // locks or unlocks another element than the picked one, and writes it
    internal static unsafe void LockApmToolProcessElement(LockApmTool* self, Bentley.Internal.MicroStation.Elements.Element element) {
        Bentley.Ustn.Element.ElemHandle eh;
        // Builds the read handle from the element's reference and model, then an edit handle over
        // it for the change.
        Bentley.Ustn.Element.ElemHandle.Construct(&eh, element.ElementRef, element.ModelRef.DgnModelRefPtr);
        Bentley.Ustn.Element.EditElemHandle eeh;
        Bentley.Ustn.Element.EditElemHandle.Construct(&eeh, &eh);
        // The element is written back to its model only when the change succeeded.
        if (LockApmToolApply(self, &eeh)) {
            Bentley.Ustn.Element.EditElemHandle.ReplaceInModel(&eeh);
        }
        Bentley.Ustn.Element.EditElemHandle.Destruct(&eeh);
    }
    // an APM element that is not yet as the tool makes it
    internal static unsafe bool LockApmToolIsValid(LockApmTool* self, Bentley.Ustn.Element.ElemHandle* eh) {
        ApmWrapper wrapper;
        ApmWrapperConstruct(&wrapper, eh);
        // The lock tool accepts enabled elements and the unlock tool accepts disabled ones, so an
        // element already in the target state is rejected.
        bool valid = Bentley.Ustn.Relationship.APModelingWrapper.IsEnabled((Bentley.Ustn.Relationship.APModelingWrapper*)&wrapper) == (*(byte*)((nint)self + 256) != 0);
        ApmWrapperDestruct(&wrapper);
        return valid;
    }
    internal static unsafe bool LockApmToolIsChildrenValid(LockApmTool* self, Bentley.Ustn.Element.ElemHandle* eh) {
        return LockApmToolAnyValid(self, Bentley.Ustn.Relationship.APModelingWrapper.GetChildren(eh));
    }
    internal static unsafe bool LockApmToolIsParentsValid(LockApmTool* self, Bentley.Ustn.Element.ElemHandle* eh) {
        return LockApmToolAnyValid(self, Bentley.Ustn.Relationship.APModelingWrapper.GetParents(eh));
    }
    /// <summary>
    /// Stops at the first element that can be changed; an empty list gives false.
    /// </summary>
    internal static unsafe bool LockApmToolAnyValid(LockApmTool* self, System.Collections.Generic.List<Bentley.Internal.MicroStation.Elements.Element> elements) {
        foreach (Bentley.Internal.MicroStation.Elements.Element element in elements) {
            Bentley.Ustn.Element.ElemHandle eh;
            Bentley.Ustn.Element.ElemHandle.Construct(&eh, element.ElementRef, element.ModelRef.DgnModelRefPtr);
            if (LockApmToolIsValid(self, &eh)) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Only the base element set tool destructor runs; the shared reset flag is not touched.
    /// </summary>
    internal static unsafe void ModifyApmToolDestruct(ModifyApmTool* self) {
        MstnElementSetTool_Destruct((Bentley.Ustn.MstnElementSetTool*)self);
    }
    // whether the last button of the modify tool was a reset
    internal static bool s_modifyApmReset;
    /// <summary>
    /// The flag is static, so it is shared by every modify tool instance rather than kept per tool.
    /// </summary>
    internal static void ModifyApmToolSetReset(bool isReset) {
        s_modifyApmReset = isReset;
    }
    /// <summary>
    /// A slot of 0 means no object; otherwise the stored 32-bit value is turned back into a
    /// GCHandle and its target returned.
    /// </summary>
    internal static unsafe object GCRootGet(int* slot) {
        return *slot == 0 ? null : System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*slot)).Target;
    }
    /// <summary>
    /// Replacing a value frees the old handle first, so one slot never keeps two objects alive;
    /// null stores 0.
    /// </summary>
    internal static unsafe void GCRootSet(int* slot, object value) {
        if (*slot != 0) {
            System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*slot)).Free();
        }
        *slot = value == null ? 0 : System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(value)).ToInt32();
    }
    /// <summary>
    /// Typed readers over GCRootGet; the cast throws when the slot holds an object of another type.
    /// </summary>
    internal static unsafe string StringRootGet(StringRoot* slot) {
        return (string)GCRootGet((int*)slot);
    }
    internal static unsafe IPropertyData PropertyDataRootGet(PropertyDataRoot* slot) {
        return (IPropertyData)GCRootGet((int*)slot);
    }
    internal static unsafe DataItemNode DataItemRootGet(DataItemRoot* slot) {
        return (DataItemNode)GCRootGet((int*)slot);
    }
    internal static unsafe bool PointerVectorIsEmpty(std.PointerVector* vector) {
        // The vector is empty when its first and last pointers are equal, with no element count
        // read.
        return vector->_Myfirst == vector->_Mylast;
    }
}
