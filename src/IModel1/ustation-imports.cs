// Module1's imports from MicroStation: the msdefs constants and the host functions, each one call into
// the host (the MicroStation stand-in here).
internal partial class Module1 {
    internal static readonly unsafe double* fc_epsilonP = MsdefsConstant(0.00001);
    private static unsafe double* MsdefsConstant(double value) {
        double* constant = (double*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(double));
        *constant = value;
        return constant;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ElemHandle_IsValid(Bentley.Ustn.Element.ElemHandle* eh) => Bentley.Ustn.Element.ElemHandle.IsValid(eh);
    internal static unsafe IElementRef* ElemHandle_GetElementRef(Bentley.Ustn.Element.ElemHandle* eh) => Bentley.Ustn.Element.ElemHandle.GetElementRef(eh);
    internal static unsafe Bentley.Ustn.DgnModelRef* ElemHandle_GetModelRef(Bentley.Ustn.Element.ElemHandle* eh) => Bentley.Ustn.Element.ElemHandle.GetModelRef(eh);
    internal static unsafe long elementRef_getElemID(IElementRef* elemRef) => Ustation.Mdl.elementRef_getElemID(elemRef);
    internal static unsafe IElementRef* elementRef_getParent(IElementRef* elemRef) => Ustation.Mdl.elementRef_getParent(elemRef);
    internal static unsafe void mdlLocate_hideElement(IElementRef* elemRef, Bentley.Ustn.DgnModelRef* modelRef, int reserved, int restore) => Ustation.Mdl.mdlLocate_hideElement(elemRef, modelRef, reserved, restore);
}
