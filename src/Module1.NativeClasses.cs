using Bentley.APModeling.Info;
internal partial class Module1 {
    internal static unsafe nint ScopedStringGetAnsiHandle(Bentley.Interop.ScopedString* self) {
        if (*(byte*)((nint)self + 4) != 0) {
            return System.IntPtr.Zero;
        }
        if (*(int*)((nint)self + 12) == 0) {
            System.IntPtr ansi = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(ahx((bv*)((nint)self + 8)));
            *(int*)((nint)self + 12) = ansi.ToInt32();
        }
        return new System.IntPtr(*(int*)((nint)self + 12));
    }
    internal static unsafe sbyte* ScopedStringGetAnsiChars(Bentley.Interop.ScopedString* self) {
        if (*(byte*)((nint)self + 4) != 0) {
            return null;
        }
        System.IntPtr ansi = ScopedStringGetAnsiHandle(self);
        return (sbyte*)ansi.ToPointer();
    }
    internal static unsafe char* ScopedStringGetWideChars(Bentley.Interop.ScopedString* self) {
        if (*(byte*)((nint)self + 4) != 0) {
            return null;
        }
        if (*(int*)((nint)self + 16) == 0) {
            System.IntPtr unicode = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(ahx((bv*)((nint)self + 8)));
            *(int*)((nint)self + 16) = unicode.ToInt32();
        }
        System.IntPtr stored = new System.IntPtr(*(int*)((nint)self + 16));
        return (char*)stored.ToPointer();
    }
    internal static unsafe Bentley.Ustn.MstnElementSetTool.UsesSelection BaseCSSelectToolAllowSelection(Bentley.APModeling.Info.BaseCSSelectTool* self) {
        return Bentley.Ustn.MstnElementSetTool.UsesSelection.USES_SS_Required;
    }
    internal static unsafe int BaseCSSelectToolOnElementModify(Bentley.APModeling.Info.BaseCSSelectTool* self, Bentley.Ustn.Element.EditElemHandle* elHandle) {
        return (int)BentleyStatus.ERROR;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BaseCSSelectToolWantDynamics(Bentley.APModeling.Info.BaseCSSelectTool* self) {
        return false;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BaseCSSelectToolNeedAcceptPoint(Bentley.APModeling.Info.BaseCSSelectTool* self) {
        return true;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BaseDimManipulatorOnSelectControl(Bentley.APModeling.Info.BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* element, Bentley.Ustn.HitPath* hitPath) {
        return false;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BaseDimManipulatorOnCreateControls(Bentley.APModeling.Info.BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, DisplayPath* path) {
        return false;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BaseDimManipulatorOnMultiSelectControls(Bentley.APModeling.Info.BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* element, Bentley.Ustn.MstnButtonEvent* buttonEvent, SelectionMode mode) {
        return false;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BaseDimManipulatorOnMultiSelectControls(Bentley.APModeling.Info.BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* element, Bentley.Ustn.FenceParams* fence, SelectionMode mode) {
        return false;
    }
    internal static unsafe void BaseDimManipulatorOnDraw(Bentley.APModeling.Info.BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, DisplayPath* path) {
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BaseDimManipulatorIsDisplayedInView(Bentley.APModeling.Info.BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle) {
        return true;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BaseDimManipulatorOnRightClick(Bentley.APModeling.Info.BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev) {
        return false;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BaseDimManipulatorOnDoubleClick(Bentley.APModeling.Info.BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev) {
        return false;
    }
    internal static unsafe void BaseDimManipulatorOnModifyCancel(Bentley.APModeling.Info.BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev) {
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool DimensionToolNeedAcceptPoint(Bentley.APModeling.Info.DimensionTool* self) {
        return false;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool DimensionToolNeedPointForSelection(Bentley.APModeling.Info.DimensionTool* self) {
        return false;
    }
    internal static unsafe Bentley.Ustn.MstnElementSetTool.UsesSelection DimensionToolAllowSelection(Bentley.APModeling.Info.DimensionTool* self) {
        return Bentley.Ustn.MstnElementSetTool.UsesSelection.USES_SS_None;
    }
    internal static unsafe Bentley.Ustn.MstnElementSetTool.UsesDragSelect DimensionToolAllowDragSelect(Bentley.APModeling.Info.DimensionTool* self) {
        return Bentley.Ustn.MstnElementSetTool.UsesDragSelect.USES_DRAGSELECT_None;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool DimensionToolWantDynamics(Bentley.APModeling.Info.DimensionTool* self) {
        return false;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool DimensionToolWantAccuSnap(Bentley.APModeling.Info.DimensionTool* self) {
        return false;
    }
    internal static unsafe int DimensionToolOnElementModify(Bentley.APModeling.Info.DimensionTool* self, Bentley.Ustn.Element.EditElemHandle* element) {
        return (int)BentleyStatus.ERROR;
    }
    internal static unsafe Bentley.Ustn.MstnElementSetTool.UsesSelection ReplicationToolAllowSelection(Bentley.APModeling.Info.ReplicationTool* self) {
        return Bentley.Ustn.MstnElementSetTool.UsesSelection.USES_SS_Required;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ReplicationToolWantDynamics(Bentley.APModeling.Info.ReplicationTool* self) {
        return false;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ReplicationToolWantAccuSnap(Bentley.APModeling.Info.ReplicationTool* self) {
        return false;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ReplicationToolNeedPointForSelection(Bentley.APModeling.Info.ReplicationTool* self) {
        return false;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ReplicationToolNeedAcceptPoint(Bentley.APModeling.Info.ReplicationTool* self) {
        return true;
    }
    internal static unsafe int ReplicationToolOnElementModify(Bentley.APModeling.Info.ReplicationTool* self, Bentley.Ustn.Element.EditElemHandle* elHandle) {
        return (int)BentleyStatus.ERROR;
    }
    internal static unsafe void ApmWrapperDestruct(Bentley.APModeling.Info.ApmWrapper* self) {
        bcf((Bentley.Ustn.Relationship.APModelingWrapper*)self);
    }
    internal static unsafe Bentley.APModeling.Info.ApmWrapper* ApmWrapperConstruct(Bentley.APModeling.Info.ApmWrapper* self, Bentley.Ustn.Element.ElemHandle* eh) {
        bce((Bentley.Ustn.Relationship.APModelingWrapper*)self, eh);
        return self;
    }
    internal static unsafe Bentley.APModeling.Info.ApmWrapper* ApmWrapperConstruct(Bentley.APModeling.Info.ApmWrapper* self, Bentley.Ustn.Element.EditElemHandle* eeh, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool readOnly) {
        bce((Bentley.Ustn.Relationship.APModelingWrapper*)self, eeh, readOnly);
        return self;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool DimensionsExLoadFromTool(Bentley.APModeling.Info.DimensionsEx* self, Bentley.Ustn.Relationship.HistoryNode* history, Bentley.APModeling.Info.LocatorEx* loctor) {
        Bentley.Ustn.Relationship.NodeParameter* parameter = biu(history);
        if (apf((std.bo*)self) || bdu(parameter) <= 0) {
            return false;
        }
        Bentley.Ustn.Relationship.IAPModeling* tool = amh(history);
        if (tool == null) {
            return false;
        }
        if (!bee(tool, parameter, (Bentley.Ustn.Relationship.Locator*)loctor, (Bentley.Ustn.Relationship.DimensionVector*)self)) {
            return false;
        }
        *(sbyte*)((nint)loctor + 4) = 1;
        return true;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool DimensionsExLoad(Bentley.APModeling.Info.DimensionsEx* self, Bentley.Ustn.Relationship.HistoryNode* history, Bentley.APModeling.Info.LocatorEx* loctor) {
        bool loaded = false;
        if (*(byte*)((nint)self + 16) != 0) {
            loaded = DimensionsExLoadFromTool(self, history, loctor);
        }
        if (!loaded) {
            loaded = uo(self, history);
        }
        up(self);
        return loaded;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool uo(Bentley.APModeling.Info.DimensionsEx* self, Bentley.Ustn.Relationship.HistoryNode* history) {
        return Bentley.Ustn.Relationship.HistoryNode.GetDimensions(history, (Bentley.Ustn.Relationship.DimensionVector*)self);
    }
    internal static unsafe void up(Bentley.APModeling.Info.DimensionsEx* self) {
        Bentley.Ustn.Relationship.DimensionVector* dimensions = (Bentley.Ustn.Relationship.DimensionVector*)self;
        int count = Bentley.Ustn.Relationship.DimensionVector.GetCount(dimensions);
        for (int index = 0; index < count; index++) {
            Bentley.Ustn.Relationship.DisplayDimension.SetModified(Bentley.Ustn.Relationship.DimensionVector.GetAt(dimensions, index), false);
        }
    }
    internal static unsafe void LocatorExDestruct(Bentley.APModeling.Info.LocatorEx* self) {
        bdi((Bentley.Ustn.Relationship.Locator*)self);
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool LocatorExLoad(Bentley.APModeling.Info.LocatorEx* self, Bentley.APModeling.Info.ApmWrapper* wrapper) {
        *(sbyte*)((nint)self + 4) = 0;
        return bda((Bentley.Ustn.Relationship.APModelingWrapper*)wrapper, (Bentley.Ustn.Relationship.Locator*)self) == 0;
    }
    internal static unsafe void LocatorExSetPath(Bentley.APModeling.Info.LocatorEx* self, Bentley.Ustn.Element.PersistentElementPath* path) {
        bdk((Bentley.Ustn.Relationship.Locator*)self, path);
        *(sbyte*)((nint)self + 4) = 1;
    }
    internal static unsafe void LocatorExSetTransform(Bentley.APModeling.Info.LocatorEx* self, transform* trans) {
        bdn((Bentley.Ustn.Relationship.Locator*)self, trans);
        *(sbyte*)((nint)self + 4) = 1;
    }
    internal static unsafe void LocatorExSetTransform(Bentley.APModeling.Info.LocatorEx* self, Bentley.Ustn.Relationship.MSVariant* trans, Bentley.Ustn.Relationship.MSVariant* rotation, Bentley.Ustn.Relationship.MSVariant* scale) {
        bdn((Bentley.Ustn.Relationship.Locator*)self, trans, rotation, scale);
        *(sbyte*)((nint)self + 4) = 1;
    }
    internal static unsafe string MSVariantExGetName(Bentley.APModeling.Info.MSVariantEx* self) {
        bz* data = (bz*)((nint)self + 40);
        if (aia(data) != null && aib(data).Name != null) {
            return aib(data).Name;
        }
        return string.Empty;
    }
    internal static unsafe Bentley.APModeling.Info.IDataOption MSVariantExGetDataOption(Bentley.APModeling.Info.MSVariantEx* self) {
        bz* data = (bz*)((nint)self + 40);
        if (aia(data) != null) {
            return aib(data).DataOption;
        }
        return null;
    }
    internal static unsafe Bentley.Internal.MicroStation.ModelReference MSVariantExGetModelRef(Bentley.APModeling.Info.MSVariantEx* self) {
        Bentley.APModeling.Info.ElementEx element = aia((bz*)((nint)self + 40)) != null ? aib((bz*)((nint)self + 40)).Element : null;
        if (null != element) {
            return element.ModelRef;
        }
        return Bentley.Internal.MicroStation.ModelReference.Active;
    }
    internal static unsafe string MSVariantExFormatDouble3d(Bentley.APModeling.Info.MSVariantEx* self, Bentley.APModeling.Info.Double3d value) {
        if (value is null) {
            return string.Empty;
        }
        if (!string.IsNullOrEmpty(value.StringFor3d) && !Bentley.APModeling.Info.StringFormatter.IsDoubleString(value.StringFor3d, aze((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self))) {
            return value.StringFor3d;
        }
        bool xIsExpression = !string.IsNullOrEmpty(value.StringValue[0]) && !Bentley.APModeling.Info.StringFormatter.IsDoubleString(value.StringValue[0], aze((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self));
        bool yIsExpression = !string.IsNullOrEmpty(value.StringValue[1]) && !Bentley.APModeling.Info.StringFormatter.IsDoubleString(value.StringValue[1], aze((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self));
        bool zIsExpression = !string.IsNullOrEmpty(value.StringValue[2]) && !Bentley.APModeling.Info.StringFormatter.IsDoubleString(value.StringValue[2], aze((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self));
        if (!xIsExpression && !yIsExpression && !zIsExpression) {
            return string.Empty;
        }
        string x = xIsExpression ? value.StringValue[0] : value.NativeValue[0].ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        string y = yIsExpression ? value.StringValue[1] : value.NativeValue[1].ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        string z = zIsExpression ? value.StringValue[2] : value.NativeValue[2].ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        string separator = ",";
        return x + separator + y + separator + z;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool MSVariantExGetDouble(Bentley.APModeling.Info.MSVariantEx* self, Bentley.APModeling.Info.DoubleEx value, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool outputErrorMsg) {
        if (value is null) {
            return false;
        }
        int status = 0;
        if (azq((Bentley.Ustn.Relationship.MSVariant*)self)) {
            status = vs(self);
            string expression = new string(azr((Bentley.Ustn.Relationship.MSVariant*)self));
            value.StringValue = expression;
            if (status != 0) {
                vq(self, expression, status, outputErrorMsg);
            }
        } else {
            value.StringValue = we(self);
        }
        value.NativeValue = azi((Bentley.Ustn.Relationship.MSVariant*)self);
        return status == 0;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool MSVariantExGetInt32(Bentley.APModeling.Info.MSVariantEx* self, Bentley.APModeling.Info.Int32Ex value, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool outputErrorMsg) {
        if (value is null) {
            return false;
        }
        int status = 0;
        if (azq((Bentley.Ustn.Relationship.MSVariant*)self)) {
            status = vs(self);
            string expression = new string(azr((Bentley.Ustn.Relationship.MSVariant*)self));
            value.StringValue = expression;
            if (status != 0) {
                vq(self, expression, status, outputErrorMsg);
            }
        } else {
            value.StringValue = we(self);
        }
        value.NativeValue = azh((Bentley.Ustn.Relationship.MSVariant*)self);
        return status == 0;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool MSVariantExGetDouble3d(Bentley.APModeling.Info.MSVariantEx* self, Bentley.APModeling.Info.Double3d value, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool outputErrorMsg) {
        if (value is null) {
            return false;
        }
        int status = 0;
        if (azq((Bentley.Ustn.Relationship.MSVariant*)self)) {
            status = vs(self);
            string expression = new string(azr((Bentley.Ustn.Relationship.MSVariant*)self));
            string[] parts = expression.Split(new char[] { ',' });
            if (parts.Length == 1) {
                value.StringFor3d = parts[0].Trim();
            } else {
                for (int index = 0; index < parts.Length && index < 3; index++) {
                    string part = parts[index].Trim();
                    if (!Bentley.APModeling.Info.StringFormatter.IsDoubleString(part, aze((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self))) {
                        value.StringValue[index] = part;
                    }
                }
            }
            vu(self, value);
            Bentley.APModeling.Info.StringFormatter.FormatDouble3d(value, aze((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self));
            if (status != 0) {
                vq(self, value.ToString(), status, outputErrorMsg);
            }
        } else {
            vu(self, value);
            Bentley.APModeling.Info.StringFormatter.FormatDouble3d(value, aze((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self));
        }
        return status == 0;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool MSVariantExSetFromString(Bentley.APModeling.Info.MSVariantEx* self, string stringValue, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool outputErrorMsg) {
        switch (aze((Bentley.Ustn.Relationship.MSVariant*)self)) {
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_BOOLEAN: {
                bool flag = Bentley.APModeling.Info.StringFormatter.BooleanFromString(stringValue);
                azn((Bentley.Ustn.Relationship.MSVariant*)self, flag);
                return true;
            }
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_INTEGER: {
                Bentley.APModeling.Info.Int32Ex integer = new Bentley.APModeling.Info.Int32Ex(0, stringValue);
                integer.NativeValue = Bentley.APModeling.Info.StringFormatter.Int32FromString(stringValue);
                return vz(self, integer, outputErrorMsg);
            }
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_DOUBLE: {
                Bentley.APModeling.Info.DoubleEx number = new Bentley.APModeling.Info.DoubleEx(0d, stringValue);
                number.NativeValue = Bentley.APModeling.Info.StringFormatter.DoubleFromString(stringValue);
                return vx(self, number, outputErrorMsg);
            }
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_DISTANCE: {
                Bentley.APModeling.Info.DoubleEx distance = new Bentley.APModeling.Info.DoubleEx(0d, stringValue);
                distance.NativeValue = Bentley.APModeling.Info.StringFormatter.DistanceFromString(stringValue, MSVariantExGetModelRef(self));
                return vx(self, distance, outputErrorMsg);
            }
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_ANGLE: {
                Bentley.APModeling.Info.DoubleEx angle = new Bentley.APModeling.Info.DoubleEx(0d, stringValue);
                angle.NativeValue = Bentley.APModeling.Info.StringFormatter.AngleFromString(stringValue, MSVariantExGetModelRef(self));
                return vx(self, angle, outputErrorMsg);
            }
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_POINT:
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_VECTOR:
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_DPOINT3D: {
                Bentley.APModeling.Info.Double3d point = new Bentley.APModeling.Info.Double3d(stringValue);
                Bentley.APModeling.Info.StringFormatter.FormatDouble3d(point, aze((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self));
                return wb(self, point, outputErrorMsg);
            }
            default:
                return false;
        }
    }
    internal static unsafe string MSVariantExGetStringValue(Bentley.APModeling.Info.MSVariantEx* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isEvaluate, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool outputErrorMsg) {
        if (azq((Bentley.Ustn.Relationship.MSVariant*)self)) {
            string expression = new string(azr((Bentley.Ustn.Relationship.MSVariant*)self));
            if (!isEvaluate) {
                return expression;
            }
            int status = vs(self);
            if (status != 0) {
                vq(self, expression, status, outputErrorMsg);
            }
        }
        return we(self);
    }
    // a copy of the value of the property data, which it keeps a root of
    internal static unsafe Bentley.APModeling.Info.MSVariantEx* MSVariantExConstruct(Bentley.APModeling.Info.MSVariantEx* self, Bentley.APModeling.Info.IPropertyData data) {
        *self = default(Bentley.APModeling.Info.MSVariantEx);
        GCRootSet((int*)((nint)self + 40), data);
        if (data != null) {
            data.GetVariant((Bentley.Ustn.Relationship.MSVariant*)self);
        }
        return self;
    }
    internal static unsafe void MSVariantExDestruct(Bentley.APModeling.Info.MSVariantEx* self) {
        GCRootSet((int*)((nint)self + 40), null);
        Bentley.Ustn.Relationship.MSVariant.Clear((Bentley.Ustn.Relationship.MSVariant*)self);
    }
    internal static unsafe int vs(Bentley.APModeling.Info.MSVariantEx* self) {
        bz* data = (bz*)((nint)self + 40);
        Bentley.APModeling.Info.ElementEx element = aia(data) != null ? aib(data).Element : null;
        return Bentley.Ustn.Relationship.MSVariant.Evaluate((Bentley.Ustn.Relationship.MSVariant*)self, null != element ? element.Element : null);
    }
    internal static unsafe void vq(Bentley.APModeling.Info.MSVariantEx* self, string expression, int status, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool outputErrorMsg) {
        if (!outputErrorMsg) {
            return;
        }
        string message = Bentley.APModeling.Info.APModelingInfoApp.Instance.GetLocalizedString("TXT_InvalidString");
        mdlOutput_error(message + ": " + MSVariantExGetName(self) + " = " + expression + " (" + status + ")");
    }
    internal static unsafe string we(Bentley.APModeling.Info.MSVariantEx* self) {
        Bentley.Ustn.Relationship.MSVariant* var = (Bentley.Ustn.Relationship.MSVariant*)self;
        Bentley.Internal.MicroStation.ModelReference modelRef = MSVariantExGetModelRef(self);
        switch (aze(var)) {
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_BOOLEAN:
                return Bentley.APModeling.Info.StringFormatter.BooleanToString(azh(var) != 0);
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_INTEGER:
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.ArraySize:
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.Element:
                return Bentley.APModeling.Info.StringFormatter.Int32ToString(azh(var));
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_DOUBLE:
                return Bentley.APModeling.Info.StringFormatter.DoubleToString(azi(var));
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_DISTANCE:
                return Bentley.APModeling.Info.StringFormatter.DistanceToString(azi(var), modelRef);
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_ANGLE:
                return Bentley.APModeling.Info.StringFormatter.AngleToString(azi(var), modelRef);
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_POINT:
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_VECTOR:
            case Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_DPOINT3D: {
                Bentley.APModeling.Info.Double3d point = new Bentley.APModeling.Info.Double3d();
                vu(self, point);
                Bentley.APModeling.Info.StringFormatter.FormatDouble3d(point, aze(var), modelRef);
                return point.ToString();
            }
            default:
                return var->GetString();
        }
    }
    internal static unsafe void vu(Bentley.APModeling.Info.MSVariantEx* self, Bentley.APModeling.Info.Double3d value) {
        for (int index = 0; index < 3; index++) {
            value.NativeValue[index] = ((Bentley.Ustn.Relationship.MSVariant*)self)->GetComponent(index);
        }
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool vx(Bentley.APModeling.Info.MSVariantEx* self, Bentley.APModeling.Info.DoubleEx value, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool outputErrorMsg) {
        return !(value is null) && MSVariantExSetNumber(self, value.StringValue, value.NativeValue, outputErrorMsg);
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool vz(Bentley.APModeling.Info.MSVariantEx* self, Bentley.APModeling.Info.Int32Ex value, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool outputErrorMsg) {
        return !(value is null) && MSVariantExSetNumber(self, value.StringValue, value.NativeValue, outputErrorMsg);
    }
    // the text as an expression, or else the number within the option's range
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool MSVariantExSetNumber(Bentley.APModeling.Info.MSVariantEx* self, string text, double number, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool outputErrorMsg) {
        if (MSVariantExIsExpression(self, text)) {
            return MSVariantExSetExpression(self, text, outputErrorMsg);
        }
        if (!Bentley.APModeling.Info.DataOptionUtil.IsValidValue(number, MSVariantExGetDataOption(self))) {
            vq(self, text, MSVariantExOutOfRange, outputErrorMsg);
            return false;
        }
        ((Bentley.Ustn.Relationship.MSVariant*)self)->SetDouble(number);
        return true;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool wb(Bentley.APModeling.Info.MSVariantEx* self, Bentley.APModeling.Info.Double3d value, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool outputErrorMsg) {
        if (value is null) {
            return false;
        }
        if (!string.IsNullOrEmpty(value.StringFor3d)) {
            return MSVariantExSetExpression(self, value.StringFor3d, outputErrorMsg);
        }
        bool isExpression = false;
        string[] parts = new string[3];
        for (int index = 0; index < 3; index++) {
            isExpression = MSVariantExIsExpression(self, value.StringValue[index]) || isExpression;
            parts[index] = MSVariantExIsExpression(self, value.StringValue[index]) ? value.StringValue[index] : value.NativeValue[index].ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        }
        if (isExpression) {
            return MSVariantExSetExpression(self, string.Join(",", parts), outputErrorMsg);
        }
        ((Bentley.Ustn.Relationship.MSVariant*)self)->SetPoint(value.NativeValue[0], value.NativeValue[1], value.NativeValue[2]);
        return true;
    }
    // the status of a value outside the data option's range
    internal const int MSVariantExOutOfRange = 0x100;
    // one component of a point, vector or rotation
    internal static unsafe Bentley.APModeling.Info.DoubleEx MSVariantExGetComponent(Bentley.APModeling.Info.MSVariantEx* self, int index) {
        Bentley.APModeling.Info.Double3d value = new Bentley.APModeling.Info.Double3d();
        MSVariantExGetDouble3d(self, value, false);
        return value[index];
    }
    // one component of a point, vector or rotation changed, or the whole given as one expression
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool MSVariantExSetComponent(Bentley.APModeling.Info.MSVariantEx* self, int index, Bentley.APModeling.Info.DoubleEx component, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool outputErrorMsg) {
        Bentley.APModeling.Info.Double3d value = new Bentley.APModeling.Info.Double3d();
        MSVariantExGetDouble3d(self, value, false);
        value.StringFor3d = component.StringFor3d;
        value.NativeValue[index] = component.NativeValue;
        value.StringValue[index] = component.StringValue;
        return wb(self, value, outputErrorMsg);
    }
    // the text of the value of the property data, or of its expression (empty when it has none)
    internal static unsafe string MSVariantExGetDataText(Bentley.APModeling.Info.IPropertyData data, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool expression) {
        Bentley.APModeling.Info.MSVariantEx variant;
        MSVariantExConstruct(&variant, data);
        Bentley.Ustn.Relationship.MSVariant* var = (Bentley.Ustn.Relationship.MSVariant*)&variant;
        string text = !expression ? we(&variant) : azq(var) ? new string(azr(var)) : string.Empty;
        MSVariantExDestruct(&variant);
        return text;
    }
    // a text that is not a value of the variant's type
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool MSVariantExIsExpression(Bentley.APModeling.Info.MSVariantEx* self, string text) {
        return !string.IsNullOrEmpty(text) && !Bentley.APModeling.Info.StringFormatter.IsDoubleString(text, aze((Bentley.Ustn.Relationship.MSVariant*)self), MSVariantExGetModelRef(self));
    }
    // the expression replaces the value if it evaluates within the option's range; otherwise the variant stays as it was
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool MSVariantExSetExpression(Bentley.APModeling.Info.MSVariantEx* self, string expression, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool outputErrorMsg) {
        Bentley.Ustn.Relationship.MSVariant* var = (Bentley.Ustn.Relationship.MSVariant*)self;
        Bentley.Ustn.Relationship.MSVariant* previous = Bentley.Ustn.Relationship.MSVariant.Duplicate(var);
        var->SetExpression(expression);
        int status = vs(self);
        if (status == 0 && aze(var) != Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_POINT && aze(var) != Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_VECTOR && aze(var) != Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_DPOINT3D
            && !Bentley.APModeling.Info.DataOptionUtil.IsValidValue(azi(var), MSVariantExGetDataOption(self))) {
            status = MSVariantExOutOfRange;
        }
        if (status != 0) {
            vq(self, expression, status, outputErrorMsg);
            Bentley.Ustn.Relationship.MSVariant.Copy(var, previous);
        }
        Bentley.Ustn.Relationship.MSVariant.Free(previous);
        return status == 0;
    }
    internal static unsafe void* LocatorExDeletingDestructor(Bentley.APModeling.Info.LocatorEx* self, uint flags) {
        bdi((Bentley.Ustn.Relationship.Locator*)self);
        if ((flags & 1u) != 0u) {
            delete((void*)self);
        }
        return (void*)self;
    }
    internal static unsafe void* DimensionsExDeletingDestructor(Bentley.APModeling.Info.DimensionsEx* self, uint flags) {
        ams((Bentley.Ustn.Relationship.DimensionVector*)self);
        if ((flags & 1u) != 0u) {
            delete((void*)self);
        }
        return (void*)self;
    }
    internal static unsafe void DimensionsExDestruct(Bentley.APModeling.Info.DimensionsEx* self) {
        ams((Bentley.Ustn.Relationship.DimensionVector*)self);
    }
    internal static unsafe void ToolEventManagerOnToolLoaded(Bentley.APModeling.Info.ToolEventManager* self, sbyte* toolName, Bentley.Ustn.Relationship.IAPModeling* pTool) {
        Bentley.APModeling.Info.ToolEventArgs args = new Bentley.APModeling.Info.ToolEventArgs(pTool, new string(toolName), Bentley.APModeling.Info.ToolAction.Loaded);
        Bentley.APModeling.Info.APModelingInfoApp.Instance.OnToolChanged(args);
    }
    internal static unsafe void ToolEventManagerOnToolUnloaded(Bentley.APModeling.Info.ToolEventManager* self, sbyte* toolName, Bentley.Ustn.Relationship.IAPModeling* pTool) {
        Bentley.APModeling.Info.ToolEventArgs args = new Bentley.APModeling.Info.ToolEventArgs(pTool, new string(toolName), Bentley.APModeling.Info.ToolAction.Unloaded);
        Bentley.APModeling.Info.APModelingInfoApp.Instance.OnToolChanged(args);
    }
    internal static unsafe Bentley.APModeling.Info.ToolEventManager* ToolEventManagerConstruct(Bentley.APModeling.Info.ToolEventManager* self) {
        nint manager = (nint)self;
        Bentley.Ustn.Relationship.IAPModeling.ToolEventHandler loaded = (toolName, pTool) => ToolEventManagerOnToolLoaded((Bentley.APModeling.Info.ToolEventManager*)manager, toolName, pTool);
        Bentley.Ustn.Relationship.IAPModeling.AddToolListener(loaded, (toolName, pTool) => ToolEventManagerOnToolUnloaded((Bentley.APModeling.Info.ToolEventManager*)manager, toolName, pTool));
        *(int*)self = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(loaded)).ToInt32();
        return self;
    }
    internal static unsafe void ToolEventManagerDestruct(Bentley.APModeling.Info.ToolEventManager* self) {
        System.Runtime.InteropServices.GCHandle listener = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(int*)self));
        Bentley.Ustn.Relationship.IAPModeling.RemoveToolListener((Bentley.Ustn.Relationship.IAPModeling.ToolEventHandler)listener.Target);
        listener.Free();
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ModifyApmToolNeedAcceptPoint(ModifyApmTool* self) {
        return false;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ModifyApmToolNeedPointForSelection(ModifyApmTool* self) {
        return false;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ModifyApmToolWantAccuSnap(ModifyApmTool* self) {
        return false;
    }
    internal static unsafe Bentley.Ustn.MstnElementSetTool.UsesSelection ModifyApmToolAllowSelection(ModifyApmTool* self) {
        return Bentley.Ustn.MstnElementSetTool.UsesSelection.USES_SS_None;
    }
    internal static unsafe Bentley.Ustn.MstnElementSetTool.UsesDragSelect ModifyApmToolAllowDragSelect(ModifyApmTool* self) {
        return Bentley.Ustn.MstnElementSetTool.UsesDragSelect.USES_DRAGSELECT_None;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ModifyApmToolWantDynamics(ModifyApmTool* self) {
        return true;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ModifyApmToolIsElementValid(ModifyApmTool* self, Bentley.Ustn.Element.ElemHandle* eh, sbyte* cantAcceptReason) {
        return true;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ModifyApmToolOnDataButton(ModifyApmTool* self, Bentley.Ustn.MstnButtonEvent* ev, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isDynamics) {
        bej(false);
        return alt((Bentley.Ustn.MstnElementSetTool*)self, ev, isDynamics);
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ModifyApmToolOnResetButton(ModifyApmTool* self, Bentley.Ustn.MstnButtonEvent* ev) {
        bej(true);
        return axu((Bentley.Ustn.MstnElementSetTool*)self, ev);
    }
    internal static unsafe void LockApmToolOnCleanup(LockApmTool* self) {
        System.Runtime.InteropServices.GCHandle formHandle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr(*(int*)((nint)self + 260));
        if (formHandle.Target != null) {
            System.IDisposable disposable = (System.IDisposable)formHandle.Target;
            if (disposable != null) {
                disposable.Dispose();
            }
            formHandle.Target = null;
        }
        formHandle.Free();
        alq((Bentley.Ustn.MstnTool*)self);
    }
    internal static unsafe void LockApmToolOnRestartTool(LockApmTool* self) {
        LockApmTool* memory = (LockApmTool*)@new(264u);
        LockApmTool* tool;
        bool constructed = false;
        try {
            tool = memory != null ? xk(memory, *(byte*)((nint)self + 256) != 0) : null;
            constructed = true;
        } finally {
            if (!constructed) {
                delete((void*)memory);
            }
        }
        alr((Bentley.Ustn.MstnTool*)tool);
    }
    internal static unsafe int LockApmToolOnElementModify(LockApmTool* self, Bentley.Ustn.Element.EditElemHandle* eeh) {
        System.Runtime.InteropServices.GCHandle formHandle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr(*(int*)((nint)self + 152));
        if (formHandle.Target == null || !akn((Bentley.Ustn.Element.ElemHandle*)eeh)) {
            return (int)BentleyStatus.ERROR;
        }
        LockApmTool* tool = (LockApmTool*)((nint)self - 108);
        int status = (int)BentleyStatus.ERROR;
        if (((LockApmForm)formHandle.Target).IsSelectedChecked) {
            status = (int)(LockApmToolProcessSelected(tool, eeh) ? BentleyStatus.SUCCESS : BentleyStatus.ERROR);
        }
        if (((LockApmForm)formHandle.Target).IsChildrenChecked) {
            xr(tool, eeh);
        }
        if (((LockApmForm)formHandle.Target).IsParentsChecked) {
            xs(tool, eeh);
        }
        return status;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool LockApmToolIsElementValid(LockApmTool* self, Bentley.Ustn.Element.ElemHandle* eh, sbyte* cantAcceptReason) {
        System.Runtime.InteropServices.GCHandle formHandle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr(*(int*)((nint)self + 260));
        if (formHandle.Target == null || !akn(eh)) {
            return false;
        }
        if (((LockApmForm)formHandle.Target).IsSelectedChecked && LockApmToolIsSelectedValid(self, eh)) {
            return true;
        }
        if (((LockApmForm)formHandle.Target).IsChildrenChecked && xu(self, eh)) {
            return true;
        }
        if (((LockApmForm)formHandle.Target).IsParentsChecked && xv(self, eh)) {
            return true;
        }
        return false;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool LockApmToolProcessSelected(LockApmTool* self, Bentley.Ustn.Element.EditElemHandle* eeh) {
        if (akn((Bentley.Ustn.Element.ElemHandle*)eeh) && bcn((Bentley.Ustn.Element.ElemHandle*)eeh)) {
            return xx(self, eeh);
        }
        return false;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool LockApmToolIsSelectedValid(LockApmTool* self, Bentley.Ustn.Element.ElemHandle* eh) {
        if (akn(eh) && bcn(eh)) {
            return xw(self, eh);
        }
        return false;
    }
    internal static unsafe LockApmTool* xk(LockApmTool* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isLock) {
        nint tool = (nint)self;
        Bentley.Ustn.ToolCallbacks callbacks = new Bentley.Ustn.ToolCallbacks();
        callbacks.IsElementValid = (eh, cantAcceptReason) => LockApmToolIsElementValid((LockApmTool*)tool, eh, cantAcceptReason);
        callbacks.OnElementModify = eeh => LockApmToolOnElementModify((LockApmTool*)(tool + 108), eeh);
        callbacks.OnCleanup = () => LockApmToolOnCleanup((LockApmTool*)tool);
        callbacks.OnRestartTool = () => LockApmToolOnRestartTool((LockApmTool*)tool);
        Bentley.Ustn.MstnElementSetTool.Construct((Bentley.Ustn.MstnElementSetTool*)self, callbacks);
        *(byte*)((nint)self + 256) = (byte)(isLock ? 1 : 0);
        LockApmForm form = new LockApmForm();
        form.Show();
        *(int*)((nint)self + 260) = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(form)).ToInt32();
        return self;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool xx(LockApmTool* self, Bentley.Ustn.Element.EditElemHandle* eeh) {
        Bentley.APModeling.Info.ApmWrapper wrapper;
        ApmWrapperConstruct(&wrapper, eeh, false);
        bool done = Bentley.Ustn.Relationship.APModelingWrapper.SetEnabled((Bentley.Ustn.Relationship.APModelingWrapper*)&wrapper, *(byte*)((nint)self + 256) == 0) == 0;
        ApmWrapperDestruct(&wrapper);
        return done;
    }
    internal static unsafe void xr(LockApmTool* self, Bentley.Ustn.Element.EditElemHandle* eeh) {
        foreach (Bentley.Internal.MicroStation.Elements.Element child in Bentley.Ustn.Relationship.APModelingWrapper.GetChildren((Bentley.Ustn.Element.ElemHandle*)eeh)) {
            LockApmToolProcessElement(self, child);
        }
    }
    internal static unsafe void xs(LockApmTool* self, Bentley.Ustn.Element.EditElemHandle* eeh) {
        foreach (Bentley.Internal.MicroStation.Elements.Element parent in Bentley.Ustn.Relationship.APModelingWrapper.GetParents((Bentley.Ustn.Element.ElemHandle*)eeh)) {
            LockApmToolProcessElement(self, parent);
        }
    }
    // locks or unlocks another element than the picked one, and writes it
    internal static unsafe void LockApmToolProcessElement(LockApmTool* self, Bentley.Internal.MicroStation.Elements.Element element) {
        Bentley.Ustn.Element.ElemHandle eh;
        Bentley.Ustn.Element.ElemHandle.Construct(&eh, element.ElementRef, element.ModelRef.DgnModelRefPtr);
        Bentley.Ustn.Element.EditElemHandle eeh;
        Bentley.Ustn.Element.EditElemHandle.Construct(&eeh, &eh);
        if (xx(self, &eeh)) {
            Bentley.Ustn.Element.EditElemHandle.ReplaceInModel(&eeh);
        }
        Bentley.Ustn.Element.EditElemHandle.Destruct(&eeh);
    }
    // an APM element that is not yet as the tool makes it
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool xw(LockApmTool* self, Bentley.Ustn.Element.ElemHandle* eh) {
        Bentley.APModeling.Info.ApmWrapper wrapper;
        ApmWrapperConstruct(&wrapper, eh);
        bool valid = Bentley.Ustn.Relationship.APModelingWrapper.IsEnabled((Bentley.Ustn.Relationship.APModelingWrapper*)&wrapper) == (*(byte*)((nint)self + 256) != 0);
        ApmWrapperDestruct(&wrapper);
        return valid;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool xu(LockApmTool* self, Bentley.Ustn.Element.ElemHandle* eh) {
        return LockApmToolAnyValid(self, Bentley.Ustn.Relationship.APModelingWrapper.GetChildren(eh));
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool xv(LockApmTool* self, Bentley.Ustn.Element.ElemHandle* eh) {
        return LockApmToolAnyValid(self, Bentley.Ustn.Relationship.APModelingWrapper.GetParents(eh));
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool LockApmToolAnyValid(LockApmTool* self, System.Collections.Generic.List<Bentley.Internal.MicroStation.Elements.Element> elements) {
        foreach (Bentley.Internal.MicroStation.Elements.Element element in elements) {
            Bentley.Ustn.Element.ElemHandle eh;
            Bentley.Ustn.Element.ElemHandle.Construct(&eh, element.ElementRef, element.ModelRef.DgnModelRefPtr);
            if (xw(self, &eh)) {
                return true;
            }
        }
        return false;
    }
    internal static unsafe void ModifyApmToolDestruct(ModifyApmTool* self) {
        axw((Bentley.Ustn.MstnElementSetTool*)self);
    }
    // whether the last button of the modify tool was a reset
    internal static bool s_modifyApmReset;
    internal static void bej([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isReset) {
        s_modifyApmReset = isReset;
    }
    internal static unsafe object GCRootGet(int* slot) {
        return *slot == 0 ? null : System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*slot)).Target;
    }
    internal static unsafe void GCRootSet(int* slot, object value) {
        if (*slot != 0) {
            System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*slot)).Free();
        }
        *slot = value == null ? 0 : System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(value)).ToInt32();
    }
    internal static unsafe string ahx(bv* slot) {
        return (string)GCRootGet((int*)slot);
    }
    internal static unsafe object aia(bz* slot) {
        return GCRootGet((int*)slot);
    }
    internal static unsafe Bentley.APModeling.Info.IPropertyData aib(bz* slot) {
        return (Bentley.APModeling.Info.IPropertyData)GCRootGet((int*)slot);
    }
    internal static unsafe Bentley.APModeling.Info.DataItemNode aif(cb* slot) {
        return (Bentley.APModeling.Info.DataItemNode)GCRootGet((int*)slot);
    }
    internal static unsafe Bentley.APModeling.Info.DataItemNode aie(cb* slot) {
        return (Bentley.APModeling.Info.DataItemNode)GCRootGet((int*)slot);
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool apf(std.bo* vector) {
        return vector->_Myfirst == vector->_Mylast;
    }
}
