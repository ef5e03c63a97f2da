/*
 * Interactive view tools and drag handles for APM elements, written as static functions over raw
 * tool and manipulator blocks whose fields are reached by byte offsets. Each tool is allocated
 * with @new and given a ToolCallbacks set whose lambdas capture the block's address and route host
 * events back to the matching static function; it is then installed with MstnTool_Install, and its
 * OnCleanup undoes what construction rooted or allocated. The clear and fix-moniker tools act on
 * each accepted APM element. The base-CS tool turns the selection set into an agenda and writes
 * the first APM element into a locator, and the dimension tool builds one manipulator per visible
 * dimension of a feature. The dimension manipulators share a base layout: a point vector at offset
 * 8, a flag vector at 24, a selection word at 40 and an active index at 100. Each kind overrides
 * some of the base callbacks, and hand-written vector helpers and plane geometry at the end serve
 * their hit tests and drags.
 */
using Bentley.APModeling.Info;

internal partial class Module1
{

/// <summary>
/// Builds and installs a brand-new tool every time; self is never read, so the OnRestartTool
/// callback, which calls this function, also gets a fresh block instead of reusing the old one.
/// </summary>
internal static unsafe void ClearApmToolStart(ClearApmTool* self)
{
	bool constructed = false;
	ClearApmTool* memory = (ClearApmTool*)@new(256u);
	ClearApmTool* tool;
	try
	{
		if (memory != null)
		{
			tool = ClearApmToolConstruct(memory);
		}
		else
		{
			tool = null;
		}
		// Reached only when construction returned normally, so the finally block deletes the raw
		// memory only if ClearApmToolConstruct threw and ownership never passed to a tool.
		constructed = true;
	}
	finally
	{
		if (!constructed)
		{
			delete((void*)memory);
		}
	}
	MstnTool_Install((Bentley.Ustn.MstnTool*)tool);
}

/// <summary>
/// Accepts an element only when its handle is valid and it is an APM element; cantAcceptReason is
/// never written, so a rejected element gets no reason text from here.
/// </summary>
internal static unsafe bool ClearApmToolIsElementValid(ClearApmTool* self, Bentley.Ustn.Element.ElemHandle* eh, sbyte* cantAcceptReason)
{
	return ElemHandle_IsValid(eh) && ElemHandle_IsApm(eh);
}

/// <summary>
/// Runs the base element-set tool destructor on this block; it is reached through the OnCleanup
/// callback registered at construction.
/// </summary>
internal static unsafe void ClearApmToolDestruct(ClearApmTool* self)
{
	MstnElementSetTool_Destruct((Bentley.Ustn.MstnElementSetTool*)self);
}

/// <summary>
/// The block address is captured as an integer, and each lambda casts it back to the tool pointer
/// on every call, so all four callbacks act on this same block for as long as the host keeps them.
/// </summary>
internal static unsafe ClearApmTool* ClearApmToolConstruct(ClearApmTool* self)
{
	nint tool = (nint)self;
	Bentley.Ustn.ToolCallbacks callbacks = new Bentley.Ustn.ToolCallbacks();
	callbacks.IsElementValid = (eh, cantAcceptReason) => ClearApmToolIsElementValid((ClearApmTool*)tool, eh, cantAcceptReason);
	callbacks.OnElementModify = eeh => ClearApmToolOnElementModify((ClearApmTool*)tool, eeh);
	callbacks.OnCleanup = () => ClearApmToolDestruct((ClearApmTool*)tool);
	callbacks.OnRestartTool = () => ClearApmToolStart((ClearApmTool*)tool);
	// Registers the callbacks with the base tool; until this runs the host cannot reach any of the
	// handlers wired above.
	Bentley.Ustn.MstnElementSetTool.Construct((Bentley.Ustn.MstnElementSetTool*)self, callbacks);
	return self;
}

// the APM data of the element cleared: it is a plain element then
internal static unsafe int ClearApmToolOnElementModify(ClearApmTool* self, Bentley.Ustn.Element.EditElemHandle* eeh)
{
	ApmWrapper wrapper;
	// The wrapper lives on the stack and is built over the edit handle with false; it must be
	// destructed before returning, which happens whatever Clear reports.
	ApmWrapperConstruct(&wrapper, eeh, false);
	int status = Bentley.Ustn.Relationship.APModelingWrapper.Clear((Bentley.Ustn.Relationship.APModelingWrapper*)&wrapper);
	ApmWrapperDestruct(&wrapper);
	// A status of 0 from Clear maps to SUCCESS and any other value to ERROR, so the host sees only
	// the two outcomes.
	return (int)(status == 0 ? BentleyStatus.SUCCESS : BentleyStatus.ERROR);
}

/// <summary>
/// Same start pattern as the clear tool: a new 256-byte block is constructed and installed, and the
/// raw memory is deleted only if construction throws.
/// </summary>
internal static unsafe void FixMonikerToolStart(FixMonikerTool* self)
{
	bool constructed = false;
	FixMonikerTool* memory = (FixMonikerTool*)@new(256u);
	FixMonikerTool* tool;
	try
	{
		if (memory != null)
		{
			tool = FixMonikerToolConstruct(memory);
		}
		else
		{
			tool = null;
		}
		constructed = true;
	}
	finally
	{
		if (!constructed)
		{
			delete((void*)memory);
		}
	}
	MstnTool_Install((Bentley.Ustn.MstnTool*)tool);
}

/// <summary>
/// The same validity test as the clear tool: only valid APM elements are offered to this tool, and
/// no reason text is written for rejected ones.
/// </summary>
internal static unsafe bool FixMonikerToolIsElementValid(FixMonikerTool* self, Bentley.Ustn.Element.ElemHandle* eh, sbyte* cantAcceptReason)
{
	return ElemHandle_IsValid(eh) && ElemHandle_IsApm(eh);
}

internal static unsafe void FixMonikerToolDestruct(FixMonikerTool* self)
{
	MstnElementSetTool_Destruct((Bentley.Ustn.MstnElementSetTool*)self);
}

/// <summary>
/// Wires the same four callbacks as the clear tool, each bound to this block's address, and hands
/// them to the base element-set tool.
/// </summary>
internal static unsafe FixMonikerTool* FixMonikerToolConstruct(FixMonikerTool* self)
{
	nint tool = (nint)self;
	Bentley.Ustn.ToolCallbacks callbacks = new Bentley.Ustn.ToolCallbacks();
	callbacks.IsElementValid = (eh, cantAcceptReason) => FixMonikerToolIsElementValid((FixMonikerTool*)tool, eh, cantAcceptReason);
	callbacks.OnElementModify = eeh => FixMonikerToolOnElementModify((FixMonikerTool*)tool, eeh);
	callbacks.OnCleanup = () => FixMonikerToolDestruct((FixMonikerTool*)tool);
	callbacks.OnRestartTool = () => FixMonikerToolStart((FixMonikerTool*)tool);
	Bentley.Ustn.MstnElementSetTool.Construct((Bentley.Ustn.MstnElementSetTool*)self, callbacks);
	return self;
}

// each feature of the element whose monikers no longer resolve has them re-attached; ERROR when there was none
internal static unsafe int FixMonikerToolOnElementModify(FixMonikerTool* self, Bentley.Ustn.Element.EditElemHandle* eeh)
{
	ApmWrapper wrapper;
	ApmWrapperConstruct(&wrapper, eeh, false);
	Bentley.Ustn.Relationship.APModelingWrapper* apm = (Bentley.Ustn.Relationship.APModelingWrapper*)&wrapper;
	// Records whether at least one repair succeeded across all history nodes; a single success is
	// enough for the whole element to report SUCCESS.
	bool fixedAny = false;
	// The count is read once before the loop, and nodes are visited by index from 0 to count minus
	// 1.
	int count = Bentley.Ustn.Relationship.APModelingWrapper.GetHistoryCount(apm);
	for (int index = 0; index < count; index++)
	{
		Bentley.Ustn.Relationship.HistoryNode history;
		// Nodes that cannot be fetched, or that already resolve, are skipped, so FixMonikers runs
		// only on unresolved ones.
		if (Bentley.Ustn.Relationship.APModelingWrapper.GetHistoryNode(apm, index, &history) && !Bentley.Ustn.Relationship.HistoryNode.IsResolved(&history))
		{
			// FixMonikers is placed before the || so that it runs for every unresolved node even
			// after an earlier success; for example, statuses 0 and then 1 leave fixedAny true,
			// with both nodes attempted.
			fixedAny = Bentley.Ustn.Relationship.APModelingWrapper.FixMonikers(apm, index) == 0 || fixedAny;
		}
	}
	ApmWrapperDestruct(&wrapper);
	return (int)(fixedAny ? BentleyStatus.SUCCESS : BentleyStatus.ERROR);
}

internal static unsafe void ReplicationToolDestruct(ReplicationTool* self)
{
	MstnElementSetTool_Destruct((Bentley.Ustn.MstnElementSetTool*)self);
}

internal static unsafe void BaseCSSelectToolDestruct(BaseCSSelectTool* self)
{
	MstnElementSetTool_Destruct((Bentley.Ustn.MstnElementSetTool*)self);
}

/// <summary>
/// Scan callback for SelectionSet_Scan; userDataP is the agenda that BaseCSSelectToolBuildAgenda
/// passes in. It sets the continue flag to 1 so the scan walks the whole selection. For each
/// non-null descriptor it inserts an entry built from two int fields of the descriptor, at byte
/// offsets 20 and 16, with false, and it always returns 0.
/// </summary>
internal static unsafe int AddSelectedToAgenda(int* mayContinueP, uint filePos, msElementDescr* edP, void* userDataP)
{
	if (mayContinueP != null)
	{
		*mayContinueP = 1;
	}
	if (edP != null)
	{
		ElementAgenda_Insert((Bentley.Ustn.Element.ElementAgenda*)userDataP, *(int*)((nint)edP + 20), *(int*)((nint)edP + 16), false);
	}
	return 0;
}

/// <summary>
/// Restarting this tool does not rebuild it, unlike the clear and fix-moniker tools; control
/// returns to the host's default command.
/// </summary>
internal static unsafe void BaseCSSelectToolOnRestartTool(BaseCSSelectTool* self)
{
	mdlState_startDefaultCommand();
}

/// <summary>
/// Defers to the base element-set tool's post-install step and returns its answer unchanged.
/// </summary>
internal static unsafe bool BaseCSSelectToolOnPostInstall(BaseCSSelectTool* self)
{
	return MstnElementSetTool_OnPostInstall((Bentley.Ustn.MstnElementSetTool*)self);
}

// starts the tool that picks an APM element as the base CS of the locator (the base CS drop-down's "select APM")
internal static unsafe void BaseCSSelectToolStart(LocatorComponent locator)
{
	// The 264-byte block covers the base tool part plus the GC root slot at offset 256, where the
	// locator is held.
	BaseCSSelectTool* memory = (BaseCSSelectTool*)@new(264u);
	MstnTool_Install((Bentley.Ustn.MstnTool*)BaseCSSelectToolConstruct(memory, locator));
}

/// <summary>
/// Unlike the other tools, this one also supplies agenda building and processing, so the selection
/// set rather than a located element decides what is processed.
/// </summary>
internal static unsafe BaseCSSelectTool* BaseCSSelectToolConstruct(BaseCSSelectTool* self, LocatorComponent locator)
{
	nint tool = (nint)self;
	Bentley.Ustn.ToolCallbacks callbacks = new Bentley.Ustn.ToolCallbacks();
	callbacks.AllowSelection = () => BaseCSSelectToolAllowSelection((BaseCSSelectTool*)tool);
	callbacks.OnElementModify = eeh => BaseCSSelectToolOnElementModify((BaseCSSelectTool*)tool, eeh);
	callbacks.BuildAgenda = agenda => BaseCSSelectToolBuildAgenda((BaseCSSelectTool*)tool, agenda);
	callbacks.ProcessAgenda = (agenda, ev) => BaseCSSelectToolProcessAgenda((BaseCSSelectTool*)tool, agenda, ev);
	callbacks.OnRestartTool = () => BaseCSSelectToolOnRestartTool((BaseCSSelectTool*)tool);
	callbacks.OnPostInstall = () => BaseCSSelectToolOnPostInstall((BaseCSSelectTool*)tool);
	callbacks.OnCleanup = () => BaseCSSelectToolOnCleanup((BaseCSSelectTool*)tool);
	Bentley.Ustn.MstnElementSetTool.Construct((Bentley.Ustn.MstnElementSetTool*)self, callbacks);
	// The managed LocatorComponent is rooted inside the native block so that ProcessAgenda can
	// fetch it later through GCRootGet; BaseCSSelectToolOnCleanup clears the slot again.
	GCRootSet((int*)((nint)self + 256), locator);
	return self;
}

// the agenda: the selected elements, through AddSelectedToAgenda
internal static unsafe void BaseCSSelectToolBuildAgenda(BaseCSSelectTool* self, Bentley.Ustn.Element.ElementAgenda* agenda)
{
	// The agenda itself goes in as the scan's user data, which is how AddSelectedToAgenda knows
	// where to insert each selected element.
	SelectionSet_Scan(AddSelectedToAgenda, agenda);
}

// the first APM element of the agenda becomes the base CS of the locator, which its element is written with;
// the picked element itself is not changed
internal static unsafe int BaseCSSelectToolProcessAgenda(BaseCSSelectTool* self, Bentley.Ustn.Element.ElementAgenda* agenda, Bentley.Ustn.MstnButtonEvent* ev)
{
	// Relies on the root set at construction still being in place, so this must run before
	// OnCleanup clears the slot.
	LocatorComponent locator = (LocatorComponent)GCRootGet((int*)((nint)self + 256));
	// The count is re-read on each pass; entries that are not valid APM elements are skipped, and
	// the loop returns at the first one that is.
	for (int index = 0; index < Bentley.Ustn.Element.ElementAgenda.GetCount(agenda); index++)
	{
		Bentley.Ustn.Element.ElemHandle eh;
		Bentley.Ustn.Element.ElementAgenda.GetEntry(agenda, index, &eh);
		if (ElemHandle_IsValid(&eh) && ElemHandle_IsApm(&eh))
		{
			// The path text is the prefix APM: followed by the element's ID; element ID 42, for
			// example, gives APM:42, and that persistent path becomes the locator's path.
			LocatorExSetPath(locator.Locator, Bentley.Ustn.Element.PersistentElementPath.Create("APM:" + elementRef_getElemID(ElemHandle_GetElementRef(&eh))));
			// The result depends only on writing the locator's element node back; an agenda
			// without any APM element falls through to ERROR below.
			return (int)(locator.ElementNode.SynchrToElement() ? BentleyStatus.SUCCESS : BentleyStatus.ERROR);
		}
	}
	return (int)BentleyStatus.ERROR;
}

/// <summary>
/// The root is cleared before destructing, so the locator is released while the block is still
/// intact.
/// </summary>
internal static unsafe void BaseCSSelectToolOnCleanup(BaseCSSelectTool* self)
{
	GCRootSet((int*)((nint)self + 256), null);
	BaseCSSelectToolDestruct(self);
}

// starts the dimension handles of the feature in the view: a handle for each visible dimension (the info dialog's
// Dimensions button)
internal static unsafe void DimensionToolStart(FeatureNode feature)
{
	// The 280-byte block covers the base tool, the feature root at offset 256 and the manipulator
	// pointer vector at 264.
	DimensionTool* memory = (DimensionTool*)@new(280u);
	MstnTool_Install((Bentley.Ustn.MstnTool*)DimensionToolConstruct(memory, feature));
}

/// <summary>
/// Registers the callbacks, roots the feature at offset 256, then builds one manipulator for each
/// visible data item whose dimension type has a handle. If the feature has no element handle, the
/// tool comes back with an empty manipulator vector and the button handlers find no handles.
/// </summary>
internal static unsafe DimensionTool* DimensionToolConstruct(DimensionTool* self, FeatureNode feature)
{
	nint tool = (nint)self;
	Bentley.Ustn.ToolCallbacks callbacks = new Bentley.Ustn.ToolCallbacks();
	callbacks.OnElementModify = eeh => DimensionToolOnElementModify((DimensionTool*)tool, eeh);
	callbacks.OnDataButton = (ev, isDynamics) => DimensionToolOnDataButton((DimensionTool*)tool, ev, isDynamics);
	callbacks.OnResetButton = ev => DimensionToolOnResetButton((DimensionTool*)tool, ev);
	callbacks.OnCleanup = () => DimensionToolOnCleanup((DimensionTool*)tool);
	Bentley.Ustn.MstnElementSetTool.Construct((Bentley.Ustn.MstnElementSetTool*)self, callbacks);
	GCRootSet((int*)((nint)self + 256), feature);
	Bentley.Ustn.Element.ElemHandle eh;
	if (!feature.Element.GetElemHandle(&eh))
	{
		return self;
	}
	feature.FillChildren();
	foreach (IDataNode child in feature.Children)
	{
		// Children that are not DataItemNode, or not visible, get no handle, and
		// DimensionToolNewManipulator can also give null for an unsupported dimension type.
		DataItemNode item = child as DataItemNode;
		BaseDimManipulator* manipulator = item != null && item.IsVisible ? DimensionToolNewManipulator(item) : null;
		if (manipulator != null)
		{
			// Controls are created on the element at once, so each handle has its points before
			// the first button event reaches it.
			Bentley.Ustn.Element.IDragManipulator.CreateControls(Bentley.Ustn.Element.IDragManipulator.GetHandle((Bentley.Ustn.Element.IDragManipulator*)manipulator), &eh);
			// The vector stores the manipulator pointers themselves, one pointer-sized entry each,
			// in the order of the children; DimensionToolManipulator indexes into that same order.
			StdVectorPushBack((void*)((nint)self + 264), &manipulator, (uint)sizeof(BaseDimManipulator*));
		}
	}
	return self;
}

// the handle of the item's kind of dimension, or none
internal static unsafe BaseDimManipulator* DimensionToolNewManipulator(DataItemNode item)
{
	switch (DisplayDimension_GetDimType(item.Dimension))
	{
		case Bentley.Ustn.Relationship.DisplayDimension.DimType.LocateLine:
			// Each kind gets its own block size; the line, arc, point and vector handles root the
			// item, while the moniker handle is built without it.
			return (BaseDimManipulator*)LineDimManipulatorConstruct((LineDimManipulator*)@new(184u), item);
		case Bentley.Ustn.Relationship.DisplayDimension.DimType.LocateArc:
			return (BaseDimManipulator*)ArcDimManipulatorConstruct((ArcDimManipulator*)@new(192u), item);
		case Bentley.Ustn.Relationship.DisplayDimension.DimType.Point:
			return (BaseDimManipulator*)PointDimManipulatorConstruct((PointDimManipulator*)@new(116u), item);
		case Bentley.Ustn.Relationship.DisplayDimension.DimType.Vector:
			return (BaseDimManipulator*)VectorDimManipulatorConstruct((VectorDimManipulator*)@new(112u), item);
		case Bentley.Ustn.Relationship.DisplayDimension.DimType.Moniker:
			return (BaseDimManipulator*)MonikerDimManipulatorConstruct((MonikerDimManipulator*)@new(440u));
		// Any other dimension type gets no handle, and the caller then skips the item.
		default:
			return null;
	}
}

// the host handle of the tool's manipulator at index, or 0
internal static unsafe int DimensionToolManipulator(DimensionTool* self, int index)
{
	std.PointerVector* manipulators = (std.PointerVector*)((nint)self + 264);
	// The length is the pointer difference of last and first, counted in elements, so callers can
	// loop from 0 until 0 comes back; with three handles, indexes 0 to 2 give handles and 3 gives
	// 0.
	if (index < 0 || index >= (int)((BaseDimManipulator**)manipulators->_Mylast - (BaseDimManipulator**)manipulators->_Myfirst))
	{
		return 0;
	}
	return Bentley.Ustn.Element.IDragManipulator.GetHandle((Bentley.Ustn.Element.IDragManipulator*)((BaseDimManipulator**)manipulators->_Myfirst)[index]);
}

// a point on a handle selects it; the next point is where the selected handle goes: the drag is accepted there,
// and the handles are made again where the dimension is now
internal static unsafe bool DimensionToolOnDataButton(DimensionTool* self, Bentley.Ustn.MstnButtonEvent* ev, bool isDynamics)
{
	// A cleared root, as after cleanup, or a feature without an element handle makes the tool
	// ignore the button.
	FeatureNode feature = (FeatureNode)GCRootGet((int*)((nint)self + 256));
	Bentley.Ustn.Element.ElemHandle eh;
	if (feature == null || !feature.Element.GetElemHandle(&eh))
	{
		return false;
	}
	int manipulator;
	// First pass: if any handle already holds a selected control, this button completes that
	// handle's drag; only the first such handle is handled.
	for (int index = 0; 0 != (manipulator = DimensionToolManipulator(self, index)); index++)
	{
		if (Bentley.Ustn.Element.IDragManipulator.HasSelectedControls(manipulator, &eh))
		{
			Bentley.Ustn.Element.EditElemHandle eeh;
			// The drag and the accept work on an EditElemHandle built from eh, and it is
			// destructed before the controls are rebuilt.
			Bentley.Ustn.Element.EditElemHandle.Construct(&eeh, &eh);
			Bentley.Ustn.Element.IDragManipulator.Drag(manipulator, &eeh, ev);
			int status = Bentley.Ustn.Element.IDragManipulator.ModifyAccept(manipulator, &eeh, ev);
			Bentley.Ustn.Element.EditElemHandle.Destruct(&eeh);
			// Cleanup and then Create rebuild the handle's points from the dimension as the accept
			// left it, and this drops the selection.
			Bentley.Ustn.Element.IDragManipulator.CleanupControls(manipulator, &eh);
			Bentley.Ustn.Element.IDragManipulator.CreateControls(manipulator, &eh);
			// A status of 0 from ModifyAccept counts as a handled button.
			return status == 0;
		}
	}
	// Second pass, reached only when nothing was selected: the first handle whose SelectControl
	// hits the point takes the selection, and no later handle is tried.
	for (int index = 0; 0 != (manipulator = DimensionToolManipulator(self, index)); index++)
	{
		if (Bentley.Ustn.Element.IDragManipulator.SelectControl(manipulator, &eh, ev))
		{
			return true;
		}
	}
	return false;
}

// a reset lets go of the selected handle; when none is, the default command comes back
internal static unsafe bool DimensionToolOnResetButton(DimensionTool* self, Bentley.Ustn.MstnButtonEvent* ev)
{
	FeatureNode feature = (FeatureNode)GCRootGet((int*)((nint)self + 256));
	Bentley.Ustn.Element.ElemHandle eh;
	if (feature != null && feature.Element.GetElemHandle(&eh))
	{
		int manipulator;
		for (int index = 0; 0 != (manipulator = DimensionToolManipulator(self, index)); index++)
		{
			if (Bentley.Ustn.Element.IDragManipulator.HasSelectedControls(manipulator, &eh))
			{
				// Cancelling and then rebuilding the controls drops the selection and redraws the
				// handle at the unchanged dimension.
				Bentley.Ustn.Element.IDragManipulator.ModifyCancel(manipulator, &eh, ev);
				Bentley.Ustn.Element.IDragManipulator.CleanupControls(manipulator, &eh);
				Bentley.Ustn.Element.IDragManipulator.CreateControls(manipulator, &eh);
				return true;
			}
		}
	}
	// Reached when no handle holds a selection or the feature has no element; the base element-set
	// tool handles the reset.
	return MstnElementSetTool_OnResetButton((Bentley.Ustn.MstnElementSetTool*)self, ev);
}

internal static unsafe void DimensionToolOnCleanup(DimensionTool* self)
{
	Bentley.Ustn.Element.ElemHandle eh = default(Bentley.Ustn.Element.ElemHandle);
	int manipulator;
	// Each handle's controls are cleaned with an empty element handle before it is released, in
	// vector order.
	for (int index = 0; 0 != (manipulator = DimensionToolManipulator(self, index)); index++)
	{
		Bentley.Ustn.Element.IDragManipulator.CleanupControls(manipulator, &eh);
		Bentley.Ustn.Element.IDragManipulator.Release(manipulator);
	}
	// The pointer vector is freed only after the loop, which still reads it through
	// DimensionToolManipulator; the feature root is cleared and the base cleanup runs last.
	StdVectorFree((void*)((nint)self + 264));
	GCRootSet((int*)((nint)self + 256), null);
	MstnTool_Cleanup((Bentley.Ustn.MstnTool*)self);
}

/// <summary>
/// Returns -1 when there are no flags; otherwise the host picks the first selected flag among all
/// of them, and its position is the index.
/// </summary>
internal static unsafe int BaseDimManipulatorGetSelectedIndex(BaseDimManipulator* self)
{
	std.IntVector* flagList = (std.IntVector*)((nint)self + 24);
	if (IntVectorIsEmpty(flagList))
	{
		return -1;
	}
	return IDragManipulator_GetFirstSelected(IntVectorAt(flagList, 0u), (int)IntVectorSize(flagList));
}

/// <summary>
/// A base handle creates no points of its own; the result only reports whether points are already
/// present.
/// </summary>
internal static unsafe bool BaseDimManipulatorCreateControls(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	return !PointVectorIsEmpty((std.PointVector*)((nint)self + 8));
}

/// <summary>
/// Empties both vectors without freeing their memory, since only last moves back to first. The
/// selection word at offset 40 is zeroed and the active index at 100 goes back to -1, meaning no
/// handle is being dragged.
/// </summary>
internal static unsafe void BaseDimManipulatorCleanupControls(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	PointVectorClear((std.PointVector*)((nint)self + 8));
	IntVectorClear((std.IntVector*)((nint)self + 24));
	*(int*)((nint)self + 40) = 0;
	*(int*)((nint)self + 100) = -1;
}

/// <summary>
/// Each Shift key-down flips the byte at offset 97 between 0 and 1, and key-ups change nothing.
/// While it is 1, line and arc handles report no selection and locate their dimension in mode 3
/// instead of 2.
/// </summary>
internal static unsafe void BaseDimManipulatorOnKeyTransition(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, bool wentDown, int key)
{
	if (wentDown)
	{
		if ((int)System.Windows.Forms.Keys.ShiftKey == key)
		{
			*(sbyte*)((nint)self + 97) = *(byte*)((nint)self + 97) == 0 ? (sbyte)1 : (sbyte)0;
		}
	}
}

/// <summary>
/// Hit-tests the cursor against all points with their flags, handing the host the selection word at
/// offset 40 that HasSelectedControls reads. Without points or flags there is no hit.
/// </summary>
internal static unsafe bool BaseDimManipulatorSelectControl(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	std.PointVector* pointList = (std.PointVector*)((nint)self + 8);
	if (!PointVectorIsEmpty(pointList))
	{
		std.IntVector* flagList = (std.IntVector*)((nint)self + 24);
		if (!IntVectorIsEmpty(flagList))
		{
			return IDragManipulator_SelectControls((int*)((nint)self + 40), IntVectorAt(flagList, 0u), PointVectorAt(pointList, 0u), (int)PointVectorSize(pointList), 0, ev, 0, false);
		}
	}
	return false;
}

internal static unsafe bool BaseDimManipulatorHasSelectedControls(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	return 0 != *(int*)((nint)self + 40);
}

/// <summary>
/// Draws every point with its flag in the viewport, passing 0 for both colours; the point and
/// moniker handles have versions that pass colours of their own.
/// </summary>
internal static unsafe void BaseDimManipulatorDrawControls(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.Viewport* viewport)
{
	std.PointVector* pointList = (std.PointVector*)((nint)self + 8);
	if (!PointVectorIsEmpty(pointList))
	{
		std.IntVector* flagList = (std.IntVector*)((nint)self + 24);
		if (!IntVectorIsEmpty(flagList))
		{
			IDragManipulator_DrawControls(viewport, PointVectorAt(pointList, 0u), IntVectorAt(flagList, 0u), (int)PointVectorSize(pointList), 0, 0, 0);
		}
	}
}

/// <summary>
/// Dimension handles do their work in Drag and ModifyAccept, so this step reports success without
/// touching the element.
/// </summary>
internal static unsafe int BaseDimManipulatorModify(BaseDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev, bool isDynamics)
{
	return 0;
}

internal static unsafe int BaseDimManipulatorDrag(BaseDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	return IDragManipulator_DefaultModify(elHandle, ev, (Bentley.Ustn.Element.IDragManipulator*)self);
}

/// <summary>
/// When the active index lies within the points (0 to count minus 1), AccuSnap is cleared and the
/// current view redrawn before the default accept; otherwise only the default accept runs. With two
/// points, index 1 takes the first branch and -1 the second.
/// </summary>
internal static unsafe int BaseDimManipulatorModifyAccept(BaseDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	if (*(int*)((nint)self + 100) >= 0 && *(int*)((nint)self + 100) < (int)PointVectorSize((std.PointVector*)((nint)self + 8)))
	{
		mdlAccuSnap_clear();
		mdlView_updateSingle(GetCurrentView());
		return IDragManipulator_DefaultModifyAccept(elHandle, ev, (Bentley.Ustn.Element.IDragManipulator*)self);
	}
	return IDragManipulator_DefaultModifyAccept(elHandle, ev, (Bentley.Ustn.Element.IDragManipulator*)self);
}

// the virtual members of a dimension handle as the host calls them: the base's; each kind replaces its own
internal static unsafe Bentley.Ustn.Element.ManipulatorCallbacks BaseDimManipulatorCallbacks(BaseDimManipulator* self)
{
	// Every lambda casts the captured address back to the base handle, so kinds that keep some of
	// these entries get the base behaviour on their own block.
	nint manipulator = (nint)self;
	Bentley.Ustn.Element.ManipulatorCallbacks callbacks = new Bentley.Ustn.Element.ManipulatorCallbacks();
	callbacks.CreateControls = eh => BaseDimManipulatorCreateControls((BaseDimManipulator*)manipulator, eh);
	callbacks.CleanupControls = eh => BaseDimManipulatorCleanupControls((BaseDimManipulator*)manipulator, eh);
	callbacks.SelectControl = (eh, ev) => BaseDimManipulatorSelectControl((BaseDimManipulator*)manipulator, eh, ev);
	callbacks.HasSelectedControls = eh => BaseDimManipulatorHasSelectedControls((BaseDimManipulator*)manipulator, eh);
	callbacks.Modify = (eeh, ev, isDynamics) => BaseDimManipulatorModify((BaseDimManipulator*)manipulator, eeh, ev, isDynamics);
	callbacks.Drag = (eeh, ev) => BaseDimManipulatorDrag((BaseDimManipulator*)manipulator, eeh, ev);
	callbacks.ModifyAccept = (eeh, ev) => BaseDimManipulatorModifyAccept((BaseDimManipulator*)manipulator, eeh, ev);
	callbacks.ModifyCancel = (eh, ev) => BaseDimManipulatorOnModifyCancel((BaseDimManipulator*)manipulator, eh, ev);
	callbacks.RightClick = (eh, ev) => BaseDimManipulatorOnRightClick((BaseDimManipulator*)manipulator, eh, ev);
	callbacks.DoubleClick = (eh, ev) => BaseDimManipulatorOnDoubleClick((BaseDimManipulator*)manipulator, eh, ev);
	callbacks.Release = () => BaseDimManipulatorDestruct((BaseDimManipulator*)manipulator);
	return callbacks;
}

// a handle of one item's dimension: the item stays rooted at itemOffset until the handle is released
internal static unsafe void DimManipulatorConstruct(BaseDimManipulator* self, Bentley.Ustn.Element.ManipulatorCallbacks callbacks, int itemOffset, DataItemNode item)
{
	nint manipulator = (nint)self;
	// The given Release is wrapped, not replaced: the item root is cleared first and then the
	// original release runs. For the line, arc, point and vector handles that is
	// BaseDimManipulatorDestruct, which frees the block, so the root slot is never written after
	// the memory is gone.
	System.Action release = callbacks.Release;
	callbacks.Release = () =>
	{
		GCRootSet((int*)(manipulator + itemOffset), null);
		release();
	};
	BaseDimManipulatorConstruct(self, callbacks);
	GCRootSet((int*)(manipulator + itemOffset), item);
}

// the handle's callbacks go to the host; no control is active yet
internal static unsafe void BaseDimManipulatorConstruct(BaseDimManipulator* self, Bentley.Ustn.Element.ManipulatorCallbacks callbacks)
{
	Bentley.Ustn.Element.IDragManipulator.Construct((Bentley.Ustn.Element.IDragManipulator*)self, callbacks);
	*(int*)((nint)self + 100) = -1;
}

/// <summary>
/// Frees the point vector, the flag vector and then the manipulator block itself; nothing may touch
/// this manipulator afterwards.
/// </summary>
internal static unsafe void BaseDimManipulatorDestruct(BaseDimManipulator* self)
{
	StdVectorFree((void*)((nint)self + 8));
	StdVectorFree((void*)((nint)self + 24));
	delete((void*)self);
}

// a point of the item's dimension into the view (toView) or back; isVector: a direction. The host keeps the
// dimensions in design coordinates, which its one view shows as they are (there is no view here): the point stays.
internal static unsafe void DimensionTransformPoint(_dPoint3d* point, bool toView, bool isVector, DataItemNode item)
{
}

// the point of the item's dimension line or arc nearest to the cursor, if it is within the locate tolerance; the
// mode is 2, or 3 with shift toggled: the host has no snaps, so both locate the nearest point
internal static unsafe bool DimensionLocatePoint(_dPoint3d* located, _dPoint3d* cursor, Bentley.Ustn.MstnButtonEvent* ev, uint mode, bool isDynamics, DataItemNode item)
{
	Bentley.Ustn.Relationship.DisplayDimension* dimension = item.Dimension;
	_dPoint3d nearest;
	_dPoint3d start;
	_dPoint3d end;
	_dVec3d direction;
	double radius;
	double sweep;
	// Line dimensions are tried first; a dimension with neither a line nor an arc locates nothing.
	if (DisplayDimension_GetLine(dimension, &start, &end))
	{
		DimensionTransformPoint(&start, true, false, item);
		DimensionTransformPoint(&end, true, false, item);
		// On a line, the nearest point is the cursor's projection onto the segment, clamped to its
		// ends.
		DimensionSegmentDistance(&start, &end, cursor, &nearest);
	}
	else if (DimensionArc(dimension, item, &start, &direction, &radius, &sweep))
	{
		// On an arc, the cursor's angle from the start direction selects the point at that same
		// angle on the circle.
		double angle = DimensionArcAngle(&start, &direction, cursor);
		DimensionArcPoint(&nearest, &start, &direction, radius, angle);
		// Past the sweep, the cursor faces the open part of the circle, so the nearer of the two
		// arc ends is taken. With sweep 90 and the cursor at 300 degrees, the start at 0 is 60
		// degrees away and the end at 90 is 150 degrees away, so the start wins.
		if (angle > sweep)
		{
			DimensionArcPoint(&end, &start, &direction, radius, 0.0);
			DimensionArcPoint(&nearest, &start, &direction, radius, sweep);
			if (DimensionPointDistance(&end, cursor) < DimensionPointDistance(&nearest, cursor))
			{
				nearest = end;
			}
		}
	}
	else
	{
		return false;
	}
	// The point counts only when it lies within the event's locate tolerance; with tolerance 0.5,
	// a nearest point 0.3 away is a hit and one 0.7 away is not.
	if (DimensionPointDistance(&nearest, cursor) > Bentley.Ustn.MstnButtonEvent.GetLocateTolerance(ev))
	{
		return false;
	}
	*located = nearest;
	return true;
}

/// <summary>
/// Resets the stored direction at offset 104 to the X axis, the stored start at 128 and the located
/// point at 152 to the origin, and the line-located flag at 176 to 0, then the base state, so
/// nothing reads as selected until the next select.
/// </summary>
internal static unsafe void LineDimManipulatorCleanupControls(LineDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	DVec3d_Init((_dVec3d*)((nint)self + 104), 1.0, 0.0, 0.0);
	DPoint3d_Init((_dPoint3d*)((nint)self + 128), 0.0, 0.0, 0.0);
	*(sbyte*)((nint)self + 176) = 0;
	DPoint3d_Init((_dPoint3d*)((nint)self + 152), 0.0, 0.0, 0.0);
	BaseDimManipulatorCleanupControls((BaseDimManipulator*)self, elHandle);
}

/// <summary>
/// The first selected flag becomes the active index at offset 100, which ModifyAccept later reuses;
/// an index outside 0 to count minus 1 returns ERROR without moving anything.
/// </summary>
internal static unsafe int LineDimManipulatorDrag(LineDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	int index = BaseDimManipulatorGetSelectedIndex((BaseDimManipulator*)self);
	*(int*)((nint)self + 100) = index;
	if (index >= 0 && index < (int)PointVectorSize((std.PointVector*)((nint)self + 8)))
	{
		DataItemRoot* item = (DataItemRoot*)((nint)self + 180);
		// The item must still hold a line dimension; otherwise the drag is refused.
		if (Bentley.Ustn.Relationship.DisplayDimension.DimType.LocateLine != DisplayDimension_GetDimType(DataItemRootGet(item).Dimension))
		{
			return (int)BentleyStatus.ERROR;
		}
		// The outcome of MoveEnd is not checked here: a valid index always returns 0.
		LineDimManipulatorMoveEnd(self, DataItemRootGet(item).Dimension, elHandle, ev);
		return 0;
	}
	return (int)BentleyStatus.ERROR;
}

/// <summary>
/// Uses the index stored by the last Drag rather than reading the selection again, so an accept
/// without a prior drag falls to the default accept.
/// </summary>
internal static unsafe int LineDimManipulatorModifyAccept(LineDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	int index = *(int*)((nint)self + 100);
	if (index >= 0 && index < (int)PointVectorSize((std.PointVector*)((nint)self + 8)))
	{
		mdlAccuSnap_clear();
		DataItemRoot* item = (DataItemRoot*)((nint)self + 180);
		if (Bentley.Ustn.Relationship.DisplayDimension.DimType.LocateLine != DisplayDimension_GetDimType(DataItemRootGet(item).Dimension))
		{
			return (int)BentleyStatus.ERROR;
		}
		// Only an end that actually moved marks the dimension modified and writes it back to the
		// element; the view is redrawn and 0 returned either way.
		if (LineDimManipulatorMoveEnd(self, DataItemRootGet(item).Dimension, elHandle, ev))
		{
			DisplayDimension_SetModified(DataItemRootGet(item).Dimension, true);
			DataItemRootGet(item).SynchrToElement();
		}
		mdlView_updateSingle(GetCurrentView());
		return 0;
	}
	return IDragManipulator_DefaultModifyAccept(elHandle, ev, (Bentley.Ustn.Element.IDragManipulator*)self);
}

/// <summary>
/// False whenever the Shift toggle at offset 97 is on; otherwise true if an end control is selected
/// (word at 40) or the line itself was located (flag at 176).
/// </summary>
internal static unsafe bool LineDimManipulatorHasSelectedControls(LineDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	return *(byte*)((nint)self + 97) == 0 && (0 != *(int*)((nint)self + 40) || *(byte*)((nint)self + 176) != 0);
}

/// <summary>
/// Fails when the item's dimension is not a line or yields no line; otherwise both ends come back
/// passed through DimensionTransformPoint.
/// </summary>
internal static unsafe bool LineDimManipulatorGetLine(LineDimManipulator* self, _dPoint3d* startPt, _dPoint3d* endPt)
{
	DataItemRoot* item = (DataItemRoot*)((nint)self + 180);
	if (Bentley.Ustn.Relationship.DisplayDimension.DimType.LocateLine != DisplayDimension_GetDimType(DataItemRootGet(item).Dimension))
	{
		return false;
	}
	if (!DisplayDimension_GetLine(DataItemRootGet(item).Dimension, startPt, endPt))
	{
		return false;
	}
	DimensionTransformPoint(startPt, true, false, DataItemRootGet(item));
	DimensionTransformPoint(endPt, true, false, DataItemRootGet(item));
	return true;
}

/// <summary>
/// The located flag is cleared first, so a miss leaves no stale selection of the line. End points
/// take precedence; only when neither end is hit is the line itself located, into the point at
/// offset 152, with the mode taken from the Shift toggle.
/// </summary>
internal static unsafe bool LineDimManipulatorSelectControl(LineDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	*(sbyte*)((nint)self + 176) = 0;
	bool found = BaseDimManipulatorSelectControl((BaseDimManipulator*)self, elHandle, ev);
	if (found)
	{
		return found;
	}
	DataItemRoot* item = (DataItemRoot*)((nint)self + 180);
	if (Bentley.Ustn.Relationship.DisplayDimension.DimType.LocateLine == DisplayDimension_GetDimType(DataItemRootGet(item).Dimension))
	{
		int mode = *(byte*)((nint)self + 97) == 0 ? 2 : 3;
		if (DimensionLocatePoint((_dPoint3d*)((nint)self + 152), MstnButtonEvent_GetPoint(ev), ev, (uint)mode, false, DataItemRootGet(item)))
		{
			*(sbyte*)((nint)self + 176) = 1;
			found = true;
		}
	}
	return found;
}

/// <summary>
/// Starts from the base callbacks and replaces six of them; Modify, ModifyCancel, RightClick,
/// DoubleClick and Release stay the base ones. The item is rooted at offset 180, and a cleanup runs
/// once to set the direction, start and flag fields.
/// </summary>
internal static unsafe LineDimManipulator* LineDimManipulatorConstruct(LineDimManipulator* self, DataItemNode item)
{
	nint manipulator = (nint)self;
	Bentley.Ustn.Element.ManipulatorCallbacks callbacks = BaseDimManipulatorCallbacks((BaseDimManipulator*)self);
	callbacks.CreateControls = eh => LineDimManipulatorCreateControls((LineDimManipulator*)manipulator, eh);
	callbacks.CleanupControls = eh => LineDimManipulatorCleanupControls((LineDimManipulator*)manipulator, eh);
	callbacks.SelectControl = (eh, ev) => LineDimManipulatorSelectControl((LineDimManipulator*)manipulator, eh, ev);
	callbacks.HasSelectedControls = eh => LineDimManipulatorHasSelectedControls((LineDimManipulator*)manipulator, eh);
	callbacks.Drag = (eeh, ev) => LineDimManipulatorDrag((LineDimManipulator*)manipulator, eeh, ev);
	callbacks.ModifyAccept = (eeh, ev) => LineDimManipulatorModifyAccept((LineDimManipulator*)manipulator, eeh, ev);
	DimManipulatorConstruct((BaseDimManipulator*)self, callbacks, 180, item);
	LineDimManipulatorCleanupControls(self, null);
	return self;
}

// the handles are the two ends of the line; its direction and start are kept for the drag
internal static unsafe bool LineDimManipulatorCreateControls(LineDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	_dPoint3d start;
	_dPoint3d end;
	// If points already exist or there is no line, nothing is added; the base call then only
	// reports whether points exist, so creating again after a build returns true without
	// duplicating points.
	if (!PointVectorIsEmpty((std.PointVector*)((nint)self + 8)) || !LineDimManipulatorGetLine(self, &start, &end))
	{
		return BaseDimManipulatorCreateControls((BaseDimManipulator*)self, elHandle);
	}
	double length = DimensionPointDistance(&start, &end);
	// A zero-length line keeps the previous direction, the X axis after cleanup, instead of
	// dividing by zero.
	if (length > 0.0)
	{
		// For example, start (0,0,0) and end (3,4,0) give length 5 and direction (0.6,0.8,0).
		DVec3d_Init((_dVec3d*)((nint)self + 104), (end.x - start.x) / length, (end.y - start.y) / length, (end.z - start.z) / length);
	}
	*(_dPoint3d*)((nint)self + 128) = start;
	int unselected = 0;
	// Point 0 is the start and point 1 the end, each with an unselected flag; MoveEnd treats index
	// 0 as the start and any other index as the end.
	StdVectorPushBack((void*)((nint)self + 8), &start, (uint)sizeof(_dPoint3d));
	StdVectorPushBack((void*)((nint)self + 8), &end, (uint)sizeof(_dPoint3d));
	StdVectorPushBack((void*)((nint)self + 24), &unselected, 4u);
	StdVectorPushBack((void*)((nint)self + 24), &unselected, 4u);
	return true;
}

// the active end of the line goes where the cursor is along the line: the line keeps its direction, and its value
// (its length) changes
internal static unsafe bool LineDimManipulatorMoveEnd(LineDimManipulator* self, Bentley.Ustn.Relationship.DisplayDimension* dimension, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	_dPoint3d start;
	_dPoint3d end;
	if (!LineDimManipulatorGetLine(self, &start, &end))
	{
		return false;
	}
	_dVec3d* direction = (_dVec3d*)((nint)self + 104);
	_dPoint3d* cursor = MstnButtonEvent_GetPoint(ev);
	// Index 0 moves the start: the cursor is projected onto the line through the fixed end, using
	// the direction stored at create time. With end (10,0,0), direction (1,0,0) and cursor
	// (4,3,0), along is 6 and the new start is (4,0,0).
	if (0 == *(int*)((nint)self + 100))
	{
		double along = (end.x - cursor->x) * direction->x + (end.y - cursor->y) * direction->y + (end.z - cursor->z) * direction->z;
		DPoint3d_Init(&start, end.x - along * direction->x, end.y - along * direction->y, end.z - along * direction->z);
	}
	else
	{
		// Any other index moves the end away from the fixed start: start (0,0,0) and cursor
		// (7,2,0) give along 7 and end (7,0,0); a cursor behind the start gives a negative along
		// and puts the end on the far side.
		double along = (cursor->x - start.x) * direction->x + (cursor->y - start.y) * direction->y + (cursor->z - start.z) * direction->z;
		DPoint3d_Init(&end, start.x + along * direction->x, start.y + along * direction->y, start.z + along * direction->z);
	}
	// Both ends are passed back through DimensionTransformPoint with toView false before SetLine,
	// whose result becomes the result here.
	DimensionTransformPoint(&start, false, false, DataItemRootGet((DataItemRoot*)((nint)self + 180)));
	DimensionTransformPoint(&end, false, false, DataItemRootGet((DataItemRoot*)((nint)self + 180)));
	return Bentley.Ustn.Relationship.DisplayDimension.SetLine(dimension, (double*)&start, (double*)&end);
}

/// <summary>
/// The same reset as the line handle's, plus the stored radius at offset 152; the arc's located
/// point sits at 160 and its flag at 184.
/// </summary>
internal static unsafe void ArcDimManipulatorCleanupControls(ArcDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	DVec3d_Init((_dVec3d*)((nint)self + 104), 1.0, 0.0, 0.0);
	DPoint3d_Init((_dPoint3d*)((nint)self + 128), 0.0, 0.0, 0.0);
	*(double*)((nint)self + 152) = 0.0;
	*(sbyte*)((nint)self + 184) = 0;
	DPoint3d_Init((_dPoint3d*)((nint)self + 160), 0.0, 0.0, 0.0);
	BaseDimManipulatorCleanupControls((BaseDimManipulator*)self, elHandle);
}

/// <summary>
/// Called by ArcDimManipulatorDrag once the active index is stored. It sets the new sweep and then
/// still runs the default modify, whose result is returned, while the result of MoveEnd is ignored.
/// </summary>
internal static unsafe int ArcDimManipulatorModify(ArcDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	int index = *(int*)((nint)self + 100);
	if (index >= 0 && index < (int)PointVectorSize((std.PointVector*)((nint)self + 8)))
	{
		DataItemRoot* item = (DataItemRoot*)((nint)self + 188);
		if (Bentley.Ustn.Relationship.DisplayDimension.DimType.LocateArc != DisplayDimension_GetDimType(DataItemRootGet(item).Dimension))
		{
			return (int)BentleyStatus.ERROR;
		}
		ArcDimManipulatorMoveEnd(self, DataItemRootGet(item).Dimension, elHandle, ev);
		return IDragManipulator_DefaultModify(elHandle, ev, (Bentley.Ustn.Element.IDragManipulator*)self);
	}
	return (int)BentleyStatus.ERROR;
}

/// <summary>
/// Mirrors the line's accept, with the arc's item at offset 188: the sweep is marked modified and
/// written back only when MoveEnd succeeds.
/// </summary>
internal static unsafe int ArcDimManipulatorModifyAccept(ArcDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	int index = *(int*)((nint)self + 100);
	if (index >= 0 && index < (int)PointVectorSize((std.PointVector*)((nint)self + 8)))
	{
		mdlAccuSnap_clear();
		DataItemRoot* item = (DataItemRoot*)((nint)self + 188);
		if (Bentley.Ustn.Relationship.DisplayDimension.DimType.LocateArc != DisplayDimension_GetDimType(DataItemRootGet(item).Dimension))
		{
			return (int)BentleyStatus.ERROR;
		}
		if (ArcDimManipulatorMoveEnd(self, DataItemRootGet(item).Dimension, elHandle, ev))
		{
			DisplayDimension_SetModified(DataItemRootGet(item).Dimension, true);
			DataItemRootGet(item).SynchrToElement();
		}
		mdlView_updateSingle(GetCurrentView());
		return 0;
	}
	return IDragManipulator_DefaultModifyAccept(elHandle, ev, (Bentley.Ustn.Element.IDragManipulator*)self);
}

/// <summary>
/// The line's rule with the arc's located flag at offset 184: the Shift toggle hides any selection,
/// otherwise either a selected end or a located arc counts.
/// </summary>
internal static unsafe bool ArcDimManipulatorHasSelectedControls(ArcDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	return *(byte*)((nint)self + 97) == 0 && (0 != *(int*)((nint)self + 40) || *(byte*)((nint)self + 184) != 0);
}

/// <summary>
/// End controls take precedence; when none is hit, the arc itself is located into the point at
/// offset 160 and the flag at 184 is set.
/// </summary>
internal static unsafe bool ArcDimManipulatorSelectControl(ArcDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	*(sbyte*)((nint)self + 184) = 0;
	bool found = BaseDimManipulatorSelectControl((BaseDimManipulator*)self, elHandle, ev);
	if (found)
	{
		return found;
	}
	DataItemRoot* item = (DataItemRoot*)((nint)self + 188);
	if (Bentley.Ustn.Relationship.DisplayDimension.DimType.LocateArc == DisplayDimension_GetDimType(DataItemRootGet(item).Dimension))
	{
		int mode = *(byte*)((nint)self + 97) == 0 ? 2 : 3;
		if (DimensionLocatePoint((_dPoint3d*)((nint)self + 160), MstnButtonEvent_GetPoint(ev), ev, (uint)mode, false, DataItemRootGet(item)))
		{
			*(sbyte*)((nint)self + 184) = 1;
			found = true;
		}
	}
	return found;
}

/// <summary>
/// The same six replacements as the line handle, with the item rooted at offset 188 and a cleanup
/// run once after construction.
/// </summary>
internal static unsafe ArcDimManipulator* ArcDimManipulatorConstruct(ArcDimManipulator* self, DataItemNode item)
{
	nint manipulator = (nint)self;
	Bentley.Ustn.Element.ManipulatorCallbacks callbacks = BaseDimManipulatorCallbacks((BaseDimManipulator*)self);
	callbacks.CreateControls = eh => ArcDimManipulatorCreateControls((ArcDimManipulator*)manipulator, eh);
	callbacks.CleanupControls = eh => ArcDimManipulatorCleanupControls((ArcDimManipulator*)manipulator, eh);
	callbacks.SelectControl = (eh, ev) => ArcDimManipulatorSelectControl((ArcDimManipulator*)manipulator, eh, ev);
	callbacks.HasSelectedControls = eh => ArcDimManipulatorHasSelectedControls((ArcDimManipulator*)manipulator, eh);
	callbacks.Drag = (eeh, ev) => ArcDimManipulatorDrag((ArcDimManipulator*)manipulator, eeh, ev);
	callbacks.ModifyAccept = (eeh, ev) => ArcDimManipulatorModifyAccept((ArcDimManipulator*)manipulator, eeh, ev);
	DimManipulatorConstruct((BaseDimManipulator*)self, callbacks, 188, item);
	ArcDimManipulatorCleanupControls(self, null);
	return self;
}

// the handle is the end of the arc; its centre, start direction and radius are kept for the drag
internal static unsafe bool ArcDimManipulatorCreateControls(ArcDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	DataItemNode item = DataItemRootGet((DataItemRoot*)((nint)self + 188));
	double sweep;
	// DimensionArc writes the centre, the start direction and the radius straight into the
	// handle's fields at offsets 128, 104 and 152; the sweep stays local and only places the
	// single end point.
	if (!PointVectorIsEmpty((std.PointVector*)((nint)self + 8)) || !DimensionArc(item.Dimension, item, (_dPoint3d*)((nint)self + 128), (_dVec3d*)((nint)self + 104), (double*)((nint)self + 152), &sweep))
	{
		return BaseDimManipulatorCreateControls((BaseDimManipulator*)self, elHandle);
	}
	_dPoint3d end;
	// Centre (0,0,0), direction (1,0,0), radius 2 and sweep 90 put the handle at (0,2,0).
	DimensionArcPoint(&end, (_dPoint3d*)((nint)self + 128), (_dVec3d*)((nint)self + 104), *(double*)((nint)self + 152), sweep);
	int unselected = 0;
	StdVectorPushBack((void*)((nint)self + 8), &end, (uint)sizeof(_dPoint3d));
	StdVectorPushBack((void*)((nint)self + 24), &unselected, 4u);
	return true;
}

// the drag of the arc's selected handle: it becomes the active one, as the line's does
internal static unsafe int ArcDimManipulatorDrag(ArcDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	*(int*)((nint)self + 100) = BaseDimManipulatorGetSelectedIndex((BaseDimManipulator*)self);
	return ArcDimManipulatorModify(self, elHandle, ev);
}

// the end of the arc turns to the cursor's direction from the centre: its value (the sweep, in degrees) changes
internal static unsafe bool ArcDimManipulatorMoveEnd(ArcDimManipulator* self, Bentley.Ustn.Relationship.DisplayDimension* dimension, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	_dPoint3d* centre = (_dPoint3d*)((nint)self + 128);
	_dPoint3d* cursor = MstnButtonEvent_GetPoint(ev);
	// A cursor directly over the centre in XY gives no direction, so the value is left alone and
	// false is returned.
	if (cursor->x == centre->x && cursor->y == centre->y)
	{
		return false;
	}
	// The new sweep is the cursor's angle from the stored start direction, from 0 to 360; a cursor
	// at (0,-1) with direction (1,0) gives 270.
	Bentley.Ustn.Relationship.DisplayDimension.GetValue(dimension)->SetDouble(DimensionArcAngle(centre, (_dVec3d*)((nint)self + 104), cursor));
	return true;
}

/// <summary>
/// False for an invalid handle; otherwise true only when the element type is a named group header.
/// </summary>
internal static unsafe bool IsNamedGroup(Bentley.Ustn.Element.ElemHandle* elHandle)
{
	if (!ElemHandle_IsValid(elHandle))
	{
		return false;
	}
	return ElemHandle_GetElementType(elHandle) == (int)Bentley.Interop.MicroStationDGN.MsdElementType.msdElementTypeNamedGroupHeader;
}

/// <summary>
/// Draws only when both colour words, at offsets 104 and 108, are non-zero; the word at 104 goes as
/// the first colour and 108 as the second.
/// </summary>
internal static unsafe void PointDimManipulatorDrawControls(PointDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.Viewport* viewport)
{
	std.PointVector* pointList = (std.PointVector*)((nint)self + 8);
	if (!PointVectorIsEmpty(pointList))
	{
		std.IntVector* flagList = (std.IntVector*)((nint)self + 24);
		if (!IntVectorIsEmpty(flagList))
		{
			uint secondColor = (uint)(*(int*)((nint)self + 108));
			if (secondColor != 0u)
			{
				uint firstColor = (uint)(*(int*)((nint)self + 104));
				if (firstColor != 0u)
				{
					IDragManipulator_DrawControls(viewport, PointVectorAt(pointList, 0u), IntVectorAt(flagList, 0u), (int)PointVectorSize(pointList), 0, firstColor, secondColor);
				}
			}
		}
	}
}

/// <summary>
/// Counts as selected only when the word at offset 40 is positive, where the base test accepts any
/// non-zero value.
/// </summary>
internal static unsafe bool PointDimManipulatorHasSelectedControls(PointDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	return 0 < *(int*)((nint)self + 40);
}

/// <summary>
/// Refreshes point 0 in place from the dimension's value; false when there is no point yet or the
/// value is not a point.
/// </summary>
internal static unsafe bool PointDimManipulatorUpdateControl(PointDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	std.PointVector* pointList = (std.PointVector*)((nint)self + 8);
	if (PointVectorIsEmpty(pointList))
	{
		return false;
	}
	return PointDimManipulatorGetPoint(self, PointVectorAt(pointList, 0u));
}

/// <summary>
/// Only create and the selection test are replaced, so the point handle keeps the base select,
/// drag, accept and cleanup. Its item is rooted at offset 112, and unlike the line and arc handles
/// no cleanup runs after construction.
/// </summary>
internal static unsafe PointDimManipulator* PointDimManipulatorConstruct(PointDimManipulator* self, DataItemNode item)
{
	nint manipulator = (nint)self;
	Bentley.Ustn.Element.ManipulatorCallbacks callbacks = BaseDimManipulatorCallbacks((BaseDimManipulator*)self);
	callbacks.CreateControls = eh => PointDimManipulatorCreateControls((PointDimManipulator*)manipulator, eh);
	callbacks.HasSelectedControls = eh => PointDimManipulatorHasSelectedControls((PointDimManipulator*)manipulator, eh);
	DimManipulatorConstruct((BaseDimManipulator*)self, callbacks, 112, item);
	return self;
}

// the handle is the point itself
internal static unsafe bool PointDimManipulatorCreateControls(PointDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	// The first call adds one placeholder point with an unselected flag; every call then
	// overwrites that point from the current value, so the handle follows changes to the
	// dimension.
	if (PointVectorIsEmpty((std.PointVector*)((nint)self + 8)))
	{
		_dPoint3d point = default(_dPoint3d);
		int unselected = 0;
		StdVectorPushBack((void*)((nint)self + 8), &point, (uint)sizeof(_dPoint3d));
		StdVectorPushBack((void*)((nint)self + 24), &unselected, 4u);
	}
	return PointDimManipulatorUpdateControl(self, elHandle);
}

// the point of the point dimension, in the view
internal static unsafe bool PointDimManipulatorGetPoint(PointDimManipulator* self, _dPoint3d* point)
{
	DataItemNode item = DataItemRootGet((DataItemRoot*)((nint)self + 112));
	Bentley.Ustn.Relationship.MSVariant* value = Bentley.Ustn.Relationship.DisplayDimension.GetValue(item.Dimension);
	// A value of any other type fails and leaves point untouched.
	if (Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_POINT != MSVariant_GetType(value))
	{
		return false;
	}
	DPoint3d_Init(point, value->GetComponent(0), value->GetComponent(1), value->GetComponent(2));
	DimensionTransformPoint(point, true, false, item);
	return true;
}

/// <summary>
/// Only the selected arrow index at offset 104 goes back to -1; the point and flag vectors are
/// kept, since create clears them itself.
/// </summary>
internal static unsafe void VectorDimManipulatorCleanupControls(VectorDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	*(int*)((nint)self + 104) = -1;
}

/// <summary>
/// Tests arrows at even indexes 0, 2, 4 and so on, each running from point index to index plus 1;
/// the first hit stores its index at offset 104. The two points that create builds give one arrow,
/// index 0, and a miss on every arrow leaves -1.
/// </summary>
internal static unsafe bool VectorDimManipulatorSelectControl(VectorDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	uint index = 0u;
	std.PointVector* pointList = (std.PointVector*)((nint)self + 8);
	if (0u < PointVectorSize(pointList))
	{
		do
		{
			if (VectorDimManipulatorIsOnArrow(self, MstnButtonEvent_GetPoint(ev), index, 0u, ev, false))
			{
				*(int*)((nint)self + 104) = (int)index;
				return true;
			}
			*(int*)((nint)self + 104) = -1;
			index = index + 2u;
		}
		while (index < PointVectorSize(pointList));
	}
	return -1 != *(int*)((nint)self + 104);
}

internal static unsafe bool VectorDimManipulatorHasSelectedControls(VectorDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	return -1 != *(int*)((nint)self + 104);
}

internal static unsafe int VectorDimManipulatorDrag(VectorDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	return IDragManipulator_DefaultModify(elHandle, ev, (Bentley.Ustn.Element.IDragManipulator*)self);
}

/// <summary>
/// Five callbacks are replaced, with the item rooted at offset 108; ModifyAccept stays the base
/// one, so the base accept runs after a drag. Cleanup runs once to set the selected arrow to -1.
/// </summary>
internal static unsafe VectorDimManipulator* VectorDimManipulatorConstruct(VectorDimManipulator* self, DataItemNode item)
{
	nint manipulator = (nint)self;
	Bentley.Ustn.Element.ManipulatorCallbacks callbacks = BaseDimManipulatorCallbacks((BaseDimManipulator*)self);
	callbacks.CreateControls = eh => VectorDimManipulatorCreateControls((VectorDimManipulator*)manipulator, eh);
	callbacks.CleanupControls = eh => VectorDimManipulatorCleanupControls((VectorDimManipulator*)manipulator, eh);
	callbacks.SelectControl = (eh, ev) => VectorDimManipulatorSelectControl((VectorDimManipulator*)manipulator, eh, ev);
	callbacks.HasSelectedControls = eh => VectorDimManipulatorHasSelectedControls((VectorDimManipulator*)manipulator, eh);
	callbacks.Drag = (eeh, ev) => VectorDimManipulatorDrag((VectorDimManipulator*)manipulator, eeh, ev);
	DimManipulatorConstruct((BaseDimManipulator*)self, callbacks, 108, item);
	VectorDimManipulatorCleanupControls(self, null);
	return self;
}

// the handle is an arrow of the vector from the element's origin
internal static unsafe bool VectorDimManipulatorCreateControls(VectorDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	DataItemNode item = DataItemRootGet((DataItemRoot*)((nint)self + 108));
	Bentley.Ustn.Relationship.MSVariant* value = Bentley.Ustn.Relationship.DisplayDimension.GetValue(item.Dimension);
	// Fails when the value is not a vector or the item has no element node, because the origin
	// comes from that node's locator.
	if (Bentley.Ustn.Relationship.MSVariant.VARTYPE.VT_VECTOR != MSVariant_GetType(value) || item.ElementNode == null)
	{
		return false;
	}
	Bentley.Ustn.Relationship.MSVariant origin = default(Bentley.Ustn.Relationship.MSVariant);
	// The origin is read into a local variant, which is cleared once its components are copied.
	Locator_QuickGetAndStoreData((Bentley.Ustn.Relationship.Locator*)item.ElementNode.Locator, &origin, null, null);
	_dPoint3d start;
	_dPoint3d end;
	// The arrow runs from the origin to the origin plus the vector: origin (1,1,0) and vector
	// (0,2,0) give start (1,1,0) and end (1,3,0).
	DPoint3d_Init(&start, origin.GetComponent(0), origin.GetComponent(1), origin.GetComponent(2));
	DPoint3d_Init(&end, start.x + value->GetComponent(0), start.y + value->GetComponent(1), start.z + value->GetComponent(2));
	Bentley.Ustn.Relationship.MSVariant.Clear(&origin);
	DimensionTransformPoint(&start, true, false, item);
	DimensionTransformPoint(&end, true, false, item);
	int unselected = 0;
	// Unlike the point handle, every create rebuilds both vectors from scratch, so the arrow is
	// always two fresh points with unselected flags.
	PointVectorClear((std.PointVector*)((nint)self + 8));
	IntVectorClear((std.IntVector*)((nint)self + 24));
	StdVectorPushBack((void*)((nint)self + 8), &start, (uint)sizeof(_dPoint3d));
	StdVectorPushBack((void*)((nint)self + 8), &end, (uint)sizeof(_dPoint3d));
	StdVectorPushBack((void*)((nint)self + 24), &unselected, 4u);
	StdVectorPushBack((void*)((nint)self + 24), &unselected, 4u);
	return true;
}

// whether the cursor is on the arrow from the point at index to the next
internal static unsafe bool VectorDimManipulatorIsOnArrow(VectorDimManipulator* self, _dPoint3d* cursor, uint index, uint mode, Bentley.Ustn.MstnButtonEvent* ev, bool isDynamics)
{
	std.PointVector* points = (std.PointVector*)((nint)self + 8);
	// An index without a following point has no arrow.
	if (index + 1u >= PointVectorSize(points))
	{
		return false;
	}
	// A hit is any cursor within the locate tolerance of the segment, ends included.
	return DimensionSegmentDistance(PointVectorAt(points, index), PointVectorAt(points, index + 1u), cursor, null) <= Bentley.Ustn.MstnButtonEvent.GetLocateTolerance(ev);
}

/// <summary>
/// Frees whichever of the two transients, at offsets 376 and 380, is non-zero, then zeroes both
/// slots so a later cancel or cleanup does not free them again.
/// </summary>
internal static unsafe void MonikerDimManipulatorModifyCancel(MonikerDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	int* firstTransient = (int*)((nint)self + 376);
	if (0 != *firstTransient)
	{
		mdlTransient_free((TransElemDescr**)firstTransient, 1);
	}
	int* secondTransient = (int*)((nint)self + 380);
	if (0 != *secondTransient)
	{
		mdlTransient_free((TransElemDescr**)secondTransient, 1);
	}
	*firstTransient = 0;
	*secondTransient = 0;
}

internal static unsafe bool MonikerDimManipulatorHasSelectedControls(MonikerDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	return 0 != *(int*)((nint)self + 40);
}

/// <summary>
/// Resets everything the moniker handle builds and zeroes each freed pointer, so the cleanup can
/// run any number of times, including right after construction. The pick vector at offset 104 is
/// emptied but not freed, because the wrapped Release frees it.
/// </summary>
internal static unsafe void MonikerDimManipulatorCleanupControls(MonikerDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	PickVectorClear((std.PickVector*)((nint)self + 104));
	*(long*)((nint)self + 160) = -1L;
	int* faceList = (int*)((nint)self + 124);
	if (0 != *faceList)
	{
		mdlKISolid_listDelete((void**)faceList);
		*faceList = 0;
	}
	int* firstTransient = (int*)((nint)self + 376);
	int* secondTransient = (int*)((nint)self + 380);
	if (0 != *firstTransient)
	{
		mdlTransient_free((TransElemDescr**)firstTransient, 1);
	}
	if (0 != *secondTransient)
	{
		mdlTransient_free((TransElemDescr**)secondTransient, 1);
	}
	*firstTransient = 0;
	*secondTransient = 0;
	*(int*)((nint)self + 128) = 0;
	mdlTMatrix_getIdentity((transform*)((nint)self + 168));
	mdlTMatrix_getIdentity((transform*)((nint)self + 264));
	*(int*)((nint)self + 360) = 0;
	*(int*)((nint)self + 364) = 0;
	*(int*)((nint)self + 368) = 0;
	*(int*)((nint)self + 372) = 0;
	BaseDimManipulatorCleanupControls((BaseDimManipulator*)self, elHandle);
}

/// <summary>
/// Like the point handle's drawing, but the colours come from the words at offsets 432 and 436, and
/// both must be non-zero.
/// </summary>
internal static unsafe void MonikerDimManipulatorDrawControls(MonikerDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.Viewport* viewport)
{
	std.PointVector* pointList = (std.PointVector*)((nint)self + 8);
	if (!PointVectorIsEmpty(pointList))
	{
		std.IntVector* flagList = (std.IntVector*)((nint)self + 24);
		if (!IntVectorIsEmpty(flagList))
		{
			uint secondColor = (uint)(*(int*)((nint)self + 436));
			if (secondColor != 0u)
			{
				uint firstColor = (uint)(*(int*)((nint)self + 432));
				if (firstColor != 0u)
				{
					IDragManipulator_DrawControls(viewport, PointVectorAt(pointList, 0u), IntVectorAt(flagList, 0u), (int)PointVectorSize(pointList), 0, firstColor, secondColor);
				}
			}
		}
	}
}

/// <summary>
/// A null face slot is an error. The highlight runs only when AddFace succeeds, and the last cursor
/// and tentative points at offsets 384 and 408 are passed on for the lookup and the highlight to
/// update. The result depends on the face slot alone.
/// </summary>
internal static unsafe int MonikerDimManipulatorPickFace(MonikerDimManipulator* self, void** ppFace, _dPoint3d* hitPoint, void* pBody, transform* invTransform, Bentley.Ustn.DgnModelRef* modelRef, _dPoint3d* testPoint, int view, bool IsDynamic)
{
	if (ppFace == null)
	{
		return (int)BentleyStatus.ERROR;
	}
	if (0 == MonikerDimManipulatorAddFace(self, ppFace, hitPoint, (_dPoint3d*)((nint)self + 384), (_dPoint3d*)((nint)self + 408), pBody, view, invTransform, modelRef, IsDynamic))
	{
		MonikerDimManipulatorHiliteFace(self, ppFace, hitPoint, pBody, invTransform, modelRef, testPoint, view, IsDynamic);
	}
	return 0 == *(int*)ppFace ? (int)BentleyStatus.ERROR : 0;
}

/// <summary>
/// A null face slot or body is an error. A face found by GetFace joins the face list at offset 124
/// only outside dynamics, so previews leave the list unchanged, and either way the call succeeds.
/// </summary>
internal static unsafe int MonikerDimManipulatorAddFace(MonikerDimManipulator* self, void** ppFace, _dPoint3d* hitPoint, _dPoint3d* lastCursorPoint, _dPoint3d* lastTentativePoint, void* pBody, int view, transform* invTransform, Bentley.Ustn.DgnModelRef* modelRef, bool IsDynamic)
{
	if (ppFace == null || pBody == null)
	{
		return (int)BentleyStatus.ERROR;
	}
	if (0 == MonikerDimManipulatorGetFace(self, ppFace, hitPoint, lastCursorPoint, lastTentativePoint, pBody, view, invTransform, modelRef, IsDynamic))
	{
		uint face = (uint)(*(int*)ppFace);
		if (0u != face)
		{
			if (!IsDynamic)
			{
				mdlSolid_listAdd(*(int*)((nint)self + 124), face);
			}
			return 0;
		}
	}
	return (int)BentleyStatus.ERROR;
}

/// <summary>
/// Replaces cleanup, the selection test and cancel, while create, select, drag and accept stay the
/// base ones, and no item is rooted. Release is wrapped so the pick vector at offset 104 is freed
/// before the base destruct frees the other two vectors and the block.
/// </summary>
internal static unsafe MonikerDimManipulator* MonikerDimManipulatorConstruct(MonikerDimManipulator* self)
{
	nint manipulator = (nint)self;
	Bentley.Ustn.Element.ManipulatorCallbacks callbacks = BaseDimManipulatorCallbacks((BaseDimManipulator*)self);
	callbacks.CleanupControls = eh => MonikerDimManipulatorCleanupControls((MonikerDimManipulator*)manipulator, eh);
	callbacks.HasSelectedControls = eh => MonikerDimManipulatorHasSelectedControls((MonikerDimManipulator*)manipulator, eh);
	callbacks.ModifyCancel = (eh, ev) => MonikerDimManipulatorModifyCancel((MonikerDimManipulator*)manipulator, eh, ev);
	System.Action release = callbacks.Release;
	callbacks.Release = () =>
	{
		StdVectorFree((void*)(manipulator + 104));
		release();
	};
	BaseDimManipulatorConstruct((BaseDimManipulator*)self, callbacks);
	MonikerDimManipulatorCleanupControls(self, null);
	return self;
}

// the face of the solid under the hit point (in the body's coordinates through invTransform); the point is kept as
// the last cursor point. 0 = a face was found
internal static unsafe int MonikerDimManipulatorGetFace(MonikerDimManipulator* self, void** ppFace, _dPoint3d* hitPoint, _dPoint3d* lastCursorPoint, _dPoint3d* lastTentativePoint, void* pBody, int view, transform* invTransform, Bentley.Ustn.DgnModelRef* modelRef, bool IsDynamic)
{
	*lastCursorPoint = *hitPoint;
	_dPoint3d point = *hitPoint;
	if (invTransform != null)
	{
		// invTransform is read as 12 doubles in three rows of four: each row dots the point and
		// adds its fourth entry. With rows (1,0,0,5), (0,1,0,0) and (0,0,1,0), the hit (1,2,3)
		// becomes (6,2,3).
		double* form = (double*)invTransform;
		DPoint3d_Init(&point, form[0] * hitPoint->x + form[1] * hitPoint->y + form[2] * hitPoint->z + form[3], form[4] * hitPoint->x + form[5] * hitPoint->y + form[6] * hitPoint->z + form[7], form[8] * hitPoint->x + form[9] * hitPoint->y + form[10] * hitPoint->z + form[11]);
	}
	*(int*)ppFace = (int)Solid_GetFaceAtPoint(pBody, &point);
	return 0 != *(int*)ppFace ? 0 : (int)BentleyStatus.ERROR;
}

// the picked face: its highlight (a transient) replaces the last one, and the test point is kept as the last
// tentative point; there is no view here to show a transient in
internal static unsafe void MonikerDimManipulatorHiliteFace(MonikerDimManipulator* self, void** ppFace, _dPoint3d* hitPoint, void* pBody, transform* invTransform, Bentley.Ustn.DgnModelRef* modelRef, _dPoint3d* testPoint, int view, bool IsDynamic)
{
	// Only the transient at offset 380 is freed; the one at 376 is left alone.
	if (0 != *(int*)((nint)self + 380))
	{
		mdlTransient_free((TransElemDescr**)((nint)self + 380), 1);
	}
	*(_dPoint3d*)((nint)self + 408) = *testPoint;
}

/// <summary>
/// The history handle owns no geometry: drag and the members below forward to the manipulator
/// handle stored at offset 124.
/// </summary>
internal static unsafe int HistDimManipulatorDrag(HistDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	return IDragManipulator_Drag(*(int*)((nint)self + 124), elHandle, ev);
}

/// <summary>
/// The click is forwarded only when there is an inner handle, and it is reported as handled even
/// when there is none.
/// </summary>
internal static unsafe bool HistDimManipulatorRightClick(HistDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	int inner = *(int*)((nint)self + 124);
	if (inner != 0)
	{
		IDragManipulator_RightClick(inner, elHandle, ev);
	}
	return true;
}

/// <summary>
/// The inner call takes the event before the element handle, the reverse of the other forwards.
/// </summary>
internal static unsafe bool HistDimManipulatorModify(HistDimManipulator* self, Bentley.Ustn.MstnButtonEvent* ev, Bentley.Ustn.Element.EditElemHandle* elHandle)
{
	return IDragManipulator_Modify(*(int*)((nint)self + 124), ev, elHandle);
}

internal static unsafe int HistDimManipulatorModifyAccept(HistDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	return IDragManipulator_ModifyAccept(*(int*)((nint)self + 124), elHandle, ev);
}

internal static unsafe void HistDimManipulatorModifyCancel(HistDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	IDragManipulator_ModifyCancel(*(int*)((nint)self + 124), elHandle, ev);
}

internal static unsafe bool HistDimManipulatorSelectControl(HistDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	return IDragManipulator_SelectControl(*(int*)((nint)self + 124), elHandle, ev);
}

internal static unsafe void HistDimManipulatorDoubleClick(HistDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	IDragManipulator_DoubleClick(*(int*)((nint)self + 124), elHandle, ev);
}

// the inner manipulator's right click; the history handle takes the click
internal static unsafe void IDragManipulator_RightClick(int manipulator, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	Bentley.Ustn.Element.IDragManipulator.RightClick(manipulator, elHandle, ev);
}

/// <summary>
/// Clears only the selected part at offset 104; the control points stay.
/// </summary>
internal static unsafe void LocatorManipulatorCleanupControls(LocatorManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	*(int*)((nint)self + 104) = 0;
}

/// <summary>
/// Parts are tried in a fixed order: the origin, then axes 0, 1 and 2. The first hit is stored at
/// offset 104 as 1, 2, 3 or 4, and a miss stores 0. Every axis starts at the origin, so a cursor
/// near the origin always selects the origin.
/// </summary>
internal static unsafe bool LocatorManipulatorSelectControl(LocatorManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	if (LocatorManipulatorIsOnOrigin(self, MstnButtonEvent_GetPoint(ev), 0u, ev, false))
	{
		*(int*)((nint)self + 104) = 1;
	}
	else if (LocatorManipulatorIsOnAxis(self, MstnButtonEvent_GetPoint(ev), 0, 0u, ev, false))
	{
		*(int*)((nint)self + 104) = 2;
	}
	else if (LocatorManipulatorIsOnAxis(self, MstnButtonEvent_GetPoint(ev), 1, 0u, ev, false))
	{
		*(int*)((nint)self + 104) = 3;
	}
	else if (LocatorManipulatorIsOnAxis(self, MstnButtonEvent_GetPoint(ev), 2, 0u, ev, false))
	{
		*(int*)((nint)self + 104) = 4;
	}
	else
	{
		*(int*)((nint)self + 104) = 0;
	}
	return 0 != *(int*)((nint)self + 104);
}

internal static unsafe bool LocatorManipulatorHasSelectedControls(LocatorManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	return 0 != *(int*)((nint)self + 104);
}

// whether the cursor is on the locator's origin, the first control point
internal static unsafe bool LocatorManipulatorIsOnOrigin(LocatorManipulator* self, _dPoint3d* cursor, uint mode, Bentley.Ustn.MstnButtonEvent* ev, bool isDynamics)
{
	std.PointVector* points = (std.PointVector*)((nint)self + 8);
	return !PointVectorIsEmpty(points) && DimensionPointDistance(PointVectorAt(points, 0u), cursor) <= Bentley.Ustn.MstnButtonEvent.GetLocateTolerance(ev);
}

// whether the cursor is on an axis of the locator: from the origin to the axis's control point
internal static unsafe bool LocatorManipulatorIsOnAxis(LocatorManipulator* self, _dPoint3d* cursor, int axis, uint mode, Bentley.Ustn.MstnButtonEvent* ev, bool isDynamics)
{
	std.PointVector* points = (std.PointVector*)((nint)self + 8);
	// Axis n needs point n plus 1: with four points, axes 0 to 2 exist, while negative axes and
	// those past the points give false.
	if (axis < 0 || (uint)axis + 1u >= PointVectorSize(points))
	{
		return false;
	}
	return DimensionSegmentDistance(PointVectorAt(points, 0u), PointVectorAt(points, (uint)axis + 1u), cursor, null) <= Bentley.Ustn.MstnButtonEvent.GetLocateTolerance(ev);
}

// the std vectors of the handles: first and last of memory from @new
internal static unsafe bool PointVectorIsEmpty(std.PointVector* vector)
{
	return vector->_Myfirst == vector->_Mylast;
}

internal static unsafe uint PointVectorSize(std.PointVector* vector)
{
	// The difference is of typed pointers, so it counts elements rather than bytes: two points
	// give 2.
	return (uint)(vector->_Mylast - vector->_Myfirst);
}

internal static unsafe _dPoint3d* PointVectorAt(std.PointVector* vector, uint index)
{
	return vector->_Myfirst + index;
}

internal static unsafe void PointVectorClear(std.PointVector* vector)
{
	// Clearing keeps the memory, since only last moves back to first; the next push copies no old
	// bytes and deletes the old block.
	vector->_Mylast = vector->_Myfirst;
}

internal static unsafe bool IntVectorIsEmpty(std.IntVector* vector)
{
	return vector->_Myfirst == vector->_Mylast;
}

internal static unsafe uint IntVectorSize(std.IntVector* vector)
{
	return (uint)(vector->_Mylast - vector->_Myfirst);
}

internal static unsafe int* IntVectorAt(std.IntVector* vector, uint index)
{
	return vector->_Myfirst + index;
}

internal static unsafe void IntVectorClear(std.IntVector* vector)
{
	vector->_Mylast = vector->_Myfirst;
}

internal static unsafe void PickVectorClear(std.PickVector* vector)
{
	vector->_Mylast = vector->_Myfirst;
}

// one element of size bytes more at the end of a vector (first, last)
internal static unsafe void StdVectorPushBack(void* vector, void* element, uint size)
{
	byte** bounds = (byte**)vector;
	// The vector is read as two byte pointers, first and last, the same layout the typed helpers
	// read. Every push allocates used plus size bytes, copies the old bytes and then the element,
	// and frees the old block. Pushing a 4-byte flag onto 8 used bytes allocates 12 and leaves
	// last at first plus 12.
	uint used = (uint)(bounds[1] - bounds[0]);
	byte* memory = (byte*)@new(used + size);
	for (uint i = 0u; i < used; i++)
	{
		memory[i] = bounds[0][i];
	}
	for (uint i = 0u; i < size; i++)
	{
		memory[used + i] = ((byte*)element)[i];
	}
	// The old block is deleted only after its bytes are copied, and a null first, as in an empty
	// or freed vector, skips the delete.
	if (bounds[0] != null)
	{
		delete((void*)bounds[0]);
	}
	bounds[0] = memory;
	bounds[1] = memory + used + size;
}

/// <summary>
/// Deletes the storage if there is any and nulls both bounds, so a second free, or a push after it,
/// sees an empty vector.
/// </summary>
internal static unsafe void StdVectorFree(void* vector)
{
	byte** bounds = (byte**)vector;
	if (bounds[0] != null)
	{
		delete((void*)bounds[0]);
	}
	bounds[0] = null;
	bounds[1] = null;
}

// the geometry of the handles
internal static unsafe double DimensionPointDistance(_dPoint3d* a, _dPoint3d* b)
{
	return System.Math.Sqrt((a->x - b->x) * (a->x - b->x) + (a->y - b->y) * (a->y - b->y) + (a->z - b->z) * (a->z - b->z));
}

// the distance of point from the segment start-end, and the segment's point nearest to it
internal static unsafe double DimensionSegmentDistance(_dPoint3d* start, _dPoint3d* end, _dPoint3d* point, _dPoint3d* nearest)
{
	// t is the projection of the point as a fraction of the segment, clamped to 0 through 1 so the
	// nearest point stays on the segment, and a zero-length segment uses its start. Start (0,0,0),
	// end (10,0,0) and point (12,3,0) give t 1.2, clamped to 1, nearest (10,0,0) and distance 3.
	double dx = end->x - start->x;
	double dy = end->y - start->y;
	double dz = end->z - start->z;
	double lengthSquared = dx * dx + dy * dy + dz * dz;
	double t = lengthSquared > 0.0 ? ((point->x - start->x) * dx + (point->y - start->y) * dy + (point->z - start->z) * dz) / lengthSquared : 0.0;
	t = System.Math.Max(0.0, System.Math.Min(1.0, t));
	_dPoint3d onSegment;
	DPoint3d_Init(&onSegment, start->x + t * dx, start->y + t * dy, start->z + t * dz);
	// nearest is optional: IsOnArrow and IsOnAxis pass null and use only the distance.
	if (nearest != null)
	{
		*nearest = onSegment;
	}
	return DimensionPointDistance(&onSegment, point);
}

// an arc dimension in the view: its centre, the direction from it to where the arc starts, its radius and sweep
internal static unsafe bool DimensionArc(Bentley.Ustn.Relationship.DisplayDimension* dimension, DataItemNode item, _dPoint3d* centre, _dVec3d* direction, double* radius, double* sweep)
{
	_dPoint3d from;
	// GetArc yields the centre and the point where the arc starts, and both pass through
	// DimensionTransformPoint before the radius is measured.
	if (!Bentley.Ustn.Relationship.DisplayDimension.GetArc(dimension, (double*)centre, (double*)&from))
	{
		return false;
	}
	DimensionTransformPoint(centre, true, false, item);
	DimensionTransformPoint(&from, true, false, item);
	*radius = DimensionPointDistance(centre, &from);
	// A start point on the centre gives no direction, so the arc is refused.
	if (*radius == 0.0)
	{
		return false;
	}
	DVec3d_Init(direction, (from.x - centre->x) / *radius, (from.y - centre->y) / *radius, (from.z - centre->z) / *radius);
	*sweep = Bentley.Ustn.Relationship.DisplayDimension.GetValue(dimension)->GetDouble();
	return true;
}

// the point of an arc about centre, turned from direction by degrees counter-clockwise in the XY plane
internal static unsafe void DimensionArcPoint(_dPoint3d* point, _dPoint3d* centre, _dVec3d* direction, double radius, double degrees)
{
	double angle = degrees * System.Math.PI / 180.0;
	double cos = System.Math.Cos(angle);
	double sin = System.Math.Sin(angle);
	// Only the XY part of direction is turned; z is scaled by the radius unturned. Centre (1,1,0),
	// direction (1,0,0), radius 3 and 180 degrees give (-2,1,0).
	DPoint3d_Init(point, centre->x + radius * (cos * direction->x - sin * direction->y), centre->y + radius * (sin * direction->x + cos * direction->y), centre->z + radius * direction->z);
}

// how far a point is turned about centre from direction, counter-clockwise in the XY plane: 0 to 360 degrees
internal static unsafe double DimensionArcAngle(_dPoint3d* centre, _dVec3d* direction, _dPoint3d* point)
{
	double x = point->x - centre->x;
	double y = point->y - centre->y;
	// The cross term gives the signed sine and the dot term the cosine of the turn from direction
	// to the point, so atan2 returns -180 to 180, and negative angles are raised by 360; z is
	// ignored. Direction (0,1) and offset (1,0) give cross -1 and dot 0, so -90, returned as 270.
	double degrees = System.Math.Atan2(direction->x * y - direction->y * x, direction->x * x + direction->y * y) * 180.0 / System.Math.PI;
	return degrees < 0.0 ? degrees + 360.0 : degrees;
}
}
