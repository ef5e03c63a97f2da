// Module1's imports from MicroStation: the msdefs constants, the C runtime's new and delete, and the host
// functions, each one call into the host (the MicroStation stand-in here).
using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.Ustn.Relationship;

internal partial class Module1 {
    internal static readonly unsafe double* fc_epsilonP = MsdefsConstant(0.00001);
    internal static readonly unsafe double* fc_zeroP = MsdefsConstant(0.0);
    internal static readonly unsafe double* fc_p0001P = MsdefsConstant(0.0001);
    private static unsafe double* MsdefsConstant(double value) {
        double* constant = (double*)@new((uint)sizeof(double));
        *constant = value;
        return constant;
    }
    /// <summary>
    /// Like a native allocator, this takes size bytes from the process heap through
    /// Marshal.AllocHGlobal and then clears them. AllocHGlobal reports failure by throwing
    /// OutOfMemoryException, so a caller never receives null from here.
    /// </summary>
    internal static unsafe void* @new(uint size) {
        byte* memory = (byte*)System.Runtime.InteropServices.Marshal.AllocHGlobal((int)size);
        // AllocHGlobal leaves the contents unspecified, so this loop writes a zero to every byte;
        // structs allocated through @new start with all fields zero (a new double reads 0.0, a
        // pointer null).
        for (uint i = 0; i < size; i++) {
            memory[i] = 0;
        }
        return memory;
    }
    internal static unsafe void delete(void* memory) => System.Runtime.InteropServices.Marshal.FreeHGlobal((System.IntPtr)memory);

    // elements
    internal static unsafe bool ElemHandle_IsValid(ElemHandle* eh) => ElemHandle.IsValid(eh);
    /// <summary>
    /// These element wrappers pass the handle straight to the host and return its answer unchanged;
    /// the element ref obtained here is what elementRef_getElemID and elementRef_getParent take.
    /// </summary>
    internal static unsafe IElementRef* ElemHandle_GetElementRef(ElemHandle* eh) => ElemHandle.GetElementRef(eh);
    internal static unsafe DgnModelRef* ElemHandle_GetModelRef(ElemHandle* eh) => ElemHandle.GetModelRef(eh);
    internal static unsafe long elementRef_getElemID(IElementRef* elemRef) => Ustation.Mdl.elementRef_getElemID(elemRef);
    internal static unsafe IElementRef* elementRef_getParent(IElementRef* elemRef) => Ustation.Mdl.elementRef_getParent(elemRef);
    /// <summary>
    /// reserved and restore are passed through as given; no value is chosen or checked on this
    /// side.
    /// </summary>
    internal static unsafe void mdlLocate_hideElement(IElementRef* elemRef, DgnModelRef* modelRef, int reserved, int restore) => Ustation.Mdl.mdlLocate_hideElement(elemRef, modelRef, reserved, restore);
    internal static unsafe bool ElemHandle_IsApm(ElemHandle* eh) => ElemHandle.IsApm(eh);
    internal static unsafe int ElemHandle_GetElementType(ElemHandle* eh) => ElemHandle.GetElementType(eh);
    internal static unsafe void DeleteEditElemHandle(EditElemHandle* eeh, uint flags) {
        EditElemHandle.Destruct(eeh);
        if ((flags & 1u) != 0u) {
            delete(eeh);
        }
    }

    // APM data
    internal static unsafe void APModelingWrapper_Construct(APModelingWrapper* self, ElemHandle* eh) => APModelingWrapper.Construct(self, eh);
    /// <summary>
    /// This overload wraps an editable handle, and readOnly is passed through to the host
    /// unchanged.
    /// </summary>
    internal static unsafe void APModelingWrapper_Construct(APModelingWrapper* self, EditElemHandle* eeh, bool readOnly) => APModelingWrapper.Construct(self, eeh, readOnly);
    internal static unsafe void APModelingWrapper_Destruct(APModelingWrapper* self) => APModelingWrapper.Destruct(self);
    internal static unsafe int APModelingWrapper_GetLocator(APModelingWrapper* self, Locator* locator) => APModelingWrapper.GetLocator(self, locator);
    internal static unsafe NodeParameter* HistoryNode_GetParameters(HistoryNode* history) => HistoryNode.GetParameters(history);
    /// <summary>
    /// The feature returned is whatever HistoryNode.GetTool gives for the history node.
    /// </summary>
    internal static unsafe IAPModeling* HistoryNode_GetFeature(HistoryNode* history) => HistoryNode.GetTool(history);
    /// <summary>
    /// The host's bitmap value is reinterpreted as an icon handle pointer; nothing is copied or
    /// converted.
    /// </summary>
    internal static unsafe HICON__* GetFeatureBitmap(IAPModeling* tool) => (HICON__*)IAPModeling.GetBitmap(tool);
    internal static unsafe int NodeParameter_GetCount(NodeParameter* parameters) => NodeParameter.GetCount(parameters);
    /// <summary>
    /// The host fills the caller's dimension vector from the tool, its parameters and the locator,
    /// and its boolean result is returned as is; the vector is the kind that
    /// DimensionVector_Destruct on the next line takes down.
    /// </summary>
    internal static unsafe bool IAPModeling_ComputeDimensions(IAPModeling* tool, NodeParameter* parameters, Locator* locator, DimensionVector* dimensions) => IAPModeling.ComputeDimensions(tool, parameters, locator, dimensions);
    internal static unsafe void DimensionVector_Destruct(DimensionVector* dimensions) => DimensionVector.Destruct(dimensions);
    internal static unsafe bool Dimensions_GetVisible(DisplayDimension* dimension) => DisplayDimension.GetVisible(dimension);
    internal static unsafe bool Dimensions_IsReadOnly(DisplayDimension* dimension) => DisplayDimension.IsReadOnly(dimension);
    internal static unsafe bool Dimensions_IsModified(DisplayDimension* dimension) => DisplayDimension.IsModified(dimension);
    internal static unsafe void Locator_Destruct(Locator* locator) => Locator.Destruct(locator);
    internal static unsafe void Locator_SetBaseCS(Locator* locator, PersistentElementPath* path) => Locator.SetBaseCS(locator, path);
    internal static unsafe void Locator_SetTransform(Locator* locator, transform* trans) => Locator.SetTransform(locator, trans);
    internal static unsafe void Locator_SetData(Locator* locator, MSVariant* origin, MSVariant* angle, MSVariant* scale) => Locator.SetData(locator, origin, angle, scale);
    /// <summary>
    /// In spite of its name, this forwards to Locator.GetData with the three variants the caller
    /// supplies.
    /// </summary>
    internal static unsafe void Locator_QuickGetAndStoreData(Locator* locator, MSVariant* origin, MSVariant* angle, MSVariant* scale) => Locator.GetData(locator, origin, angle, scale);
    internal static unsafe void DestroyVariableVector(VariableVector* variables) => VariableVector.Destroy(variables);
    internal static unsafe bool HasValueChanged(VariableVector* variables) => VariableVector.HasValueChanged(variables);

    // variants
    internal static unsafe MSVariant.VARTYPE MSVariant_GetType(MSVariant* var) => MSVariant.GetType(var);
    /// <summary>
    /// Unlike MSVariant_GetType, these variant wrappers call instance methods directly through the
    /// pointer.
    /// </summary>
    internal static unsafe bool MSVariant_IsExpression(MSVariant* var) => var->IsExpression();
    internal static unsafe char* MSVariant_GetExpression(MSVariant* var) => var->GetExpression();
    internal static unsafe int MSVariant_GetInt(MSVariant* var) => var->GetInt();
    internal static unsafe double MSVariant_GetDouble(MSVariant* var) => var->GetDouble();
    internal static unsafe void MSVariant_SetBoolean(MSVariant* var, bool value) => var->SetBoolean(value);

    // dimensions
    internal static unsafe DisplayDimension.DimType DisplayDimension_GetDimType(DisplayDimension* dimension) => DisplayDimension.GetDimType(dimension);
    internal static unsafe void DisplayDimension_SetModified(DisplayDimension* dimension, bool modified) => DisplayDimension.SetModified(dimension, modified);
    /// <summary>
    /// The two points are handed to the host as plain double pointers, so the host writes the
    /// line's coordinates straight into the caller's _dPoint3d memory.
    /// </summary>
    internal static unsafe bool DisplayDimension_GetLine(DisplayDimension* dimension, _dPoint3d* start, _dPoint3d* end) => DisplayDimension.GetLine(dimension, (double*)start, (double*)end);

    // geometry
    internal static unsafe void DVec3d_Init(_dVec3d* vector, double x, double y, double z) { vector->x = x; vector->y = y; vector->z = z; }
    /// <summary>
    /// This writes the three fields directly with no host call, as DVec3d_Init does for a vector.
    /// </summary>
    internal static unsafe void DPoint3d_Init(_dPoint3d* point, double x, double y, double z) { point->x = x; point->y = y; point->z = z; }
    /// <summary>
    /// The caller's transform is overwritten with the identity by the host.
    /// </summary>
    internal static unsafe void mdlTMatrix_getIdentity(transform* trans) => Ustation.Mdl.mdlTMatrix_getIdentity(trans);

    // tools
    internal static unsafe void MstnTool_Cleanup(MstnTool* tool) => MstnTool.Cleanup(tool);
    internal static unsafe void MstnTool_Install(MstnTool* tool) => MstnTool.Install(tool);
    internal static unsafe bool MstnElementSetTool_OnDataButton(MstnElementSetTool* tool, MstnButtonEvent* ev, bool isDynamics) => MstnElementSetTool.OnDataButton(tool, ev, isDynamics);
    internal static unsafe bool MstnElementSetTool_OnResetButton(MstnElementSetTool* tool, MstnButtonEvent* ev) => MstnElementSetTool.OnResetButton(tool, ev);
    internal static unsafe bool MstnElementSetTool_OnPostInstall(MstnElementSetTool* tool) => MstnElementSetTool.OnPostInstall(tool);
    internal static unsafe void MstnElementSetTool_Destruct(MstnElementSetTool* tool) => MstnElementSetTool.Destruct(tool);
    /// <summary>
    /// This routes to the current session's StartDefaultCommand.
    /// </summary>
    internal static void mdlState_startDefaultCommand() => Ustation.Session.Current.StartDefaultCommand();
    /// <summary>
    /// The element and model refs arrive as int values and are cast back to pointers before the
    /// insert; atHead is passed through as given.
    /// </summary>
    internal static unsafe void ElementAgenda_Insert(ElementAgenda* agenda, int elementRef, int modelRef, bool atHead) => ElementAgenda.Insert(agenda, (IElementRef*)elementRef, (DgnModelRef*)modelRef, atHead);
    /// <summary>
    /// userData is passed untouched to the session's selection-set scan along with the handler.
    /// </summary>
    internal static unsafe void SelectionSet_Scan(Ustation.SelectionScanHandler handler, void* userData) => Ustation.Session.Current.ScanSelectionSet(handler, userData);
    /// <summary>
    /// The host's point is reinterpreted as a _dPoint3d pointer, not copied.
    /// </summary>
    internal static unsafe _dPoint3d* MstnButtonEvent_GetPoint(MstnButtonEvent* ev) => (_dPoint3d*)MstnButtonEvent.GetPoint(ev);

    // manipulators and their control points
    internal static unsafe int IDragManipulator_GetFirstSelected(int* flags, int count) => IDragManipulator.GetFirstSelected(flags, count);
    internal static unsafe bool IDragManipulator_SelectControls(int* selectedCount, int* flags, _dPoint3d* points, int count, int start, MstnButtonEvent* ev, int mode, bool isDynamics) => IDragManipulator.SelectControls(selectedCount, flags, points, count, start, ev, mode, isDynamics);
    /// <summary>
    /// color and selectedColor are handed to the host for the plain and the selected control points
    /// respectively.
    /// </summary>
    internal static unsafe void IDragManipulator_DrawControls(Viewport* viewport, _dPoint3d* points, int* flags, int count, int start, uint color, uint selectedColor) => IDragManipulator.DrawControls(viewport, points, flags, count, start, color, selectedColor);
    internal static unsafe int IDragManipulator_DefaultModify(EditElemHandle* eeh, MstnButtonEvent* ev, IDragManipulator* manipulator) => IDragManipulator.DefaultModify(eeh, ev, manipulator);
    internal static unsafe int IDragManipulator_DefaultModifyAccept(EditElemHandle* eeh, MstnButtonEvent* ev, IDragManipulator* manipulator) => IDragManipulator.DefaultModifyAccept(eeh, ev, manipulator);
    /// <summary>
    /// From here on, the manipulator is passed as an int handle rather than as a typed pointer.
    /// </summary>
    internal static unsafe int IDragManipulator_Drag(int manipulator, EditElemHandle* eeh, MstnButtonEvent* ev) => IDragManipulator.Drag(manipulator, eeh, ev);
    internal static unsafe int IDragManipulator_ModifyAccept(int manipulator, EditElemHandle* eeh, MstnButtonEvent* ev) => IDragManipulator.ModifyAccept(manipulator, eeh, ev);
    /// <summary>
    /// This wrapper takes the event before the handle but calls the host with the handle first,
    /// always adding true as the last argument. It yields true only when the host returns 0.
    /// </summary>
    internal static unsafe bool IDragManipulator_Modify(int manipulator, MstnButtonEvent* ev, EditElemHandle* eeh) => IDragManipulator.Modify(manipulator, eeh, ev, true) == 0;
    internal static unsafe bool IDragManipulator_SelectControl(int manipulator, ElemHandle* eh, MstnButtonEvent* ev) => IDragManipulator.SelectControl(manipulator, eh, ev);
    internal static unsafe void IDragManipulator_ModifyCancel(int manipulator, ElemHandle* eh, MstnButtonEvent* ev) => IDragManipulator.ModifyCancel(manipulator, eh, ev);
    internal static unsafe void IDragManipulator_DoubleClick(int manipulator, ElemHandle* eh, MstnButtonEvent* ev) => IDragManipulator.DoubleClick(manipulator, eh, ev);

    // the view: there is none here (see the stand-in)
    internal static int GetCurrentView() => Ustation.Mdl.GetCurrentView();
    internal static void mdlView_updateSingle(int view) => Ustation.Mdl.mdlView_updateSingle(view);
    internal static void mdlAccuSnap_clear() => Ustation.Mdl.mdlAccuSnap_clear();
    /// <summary>
    /// The address of the caller's slot is passed so the host can release the descriptor the slot
    /// holds.
    /// </summary>
    internal static unsafe void mdlTransient_free(TransElemDescr** transient, int reserved) => Ustation.Mdl.mdlTransient_free(transient, reserved);
    /// <summary>
    /// The element is added to the descriptor held in the caller's slot.
    /// </summary>
    internal static unsafe void mdlTransient_addElement(TransElemDescr** transient, IElementRef* element) => Ustation.Mdl.mdlTransient_addElement(transient, element);
    internal static unsafe void mdlKISolid_listDelete(void** list) => Ustation.Mdl.mdlKISolid_listDelete(list);
    internal static void mdlSolid_listAdd(int list, uint face) => Ustation.Mdl.mdlSolid_listAdd(list, face);
    /// <summary>
    /// The face found at the point comes back as a uint face id, which is the kind mdlSolid_listAdd
    /// takes.
    /// </summary>
    internal static unsafe uint Solid_GetFaceAtPoint(void* body, _dPoint3d* point) => Ustation.Mdl.GetFaceAtPoint(body, point);
    /// <summary>
    /// The message goes to the host unchanged.
    /// </summary>
    internal static void mdlOutput_error(string message) => Ustation.Mdl.mdlOutput_error(message);
}
