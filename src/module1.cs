using Bentley.APModeling.Info;

internal partial class Module1
{

internal static unsafe void yf(ClearApmTool* self)
{
	bool constructed = false;
	ClearApmTool* memory = (ClearApmTool*)@new(256u);
	ClearApmTool* tool;
	try
	{
		if (memory != null)
		{
			tool = yi(memory);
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
	alr((Bentley.Ustn.MstnTool*)tool);
}

internal static unsafe bool yh(ClearApmTool* self, Bentley.Ustn.Element.ElemHandle* eh, sbyte* cantAcceptReason)
{
	return akn(eh) && bcn(eh);
}

internal static unsafe void yk(ClearApmTool* self)
{
	axw((Bentley.Ustn.MstnElementSetTool*)self);
}

internal static unsafe void ym(FixMonikerTool* self)
{
	bool constructed = false;
	FixMonikerTool* memory = (FixMonikerTool*)@new(256u);
	FixMonikerTool* tool;
	try
	{
		if (memory != null)
		{
			tool = yp(memory);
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
	alr((Bentley.Ustn.MstnTool*)tool);
}

internal static unsafe bool yo(FixMonikerTool* self, Bentley.Ustn.Element.ElemHandle* eh, sbyte* cantAcceptReason)
{
	return akn(eh) && bcn(eh);
}

internal static unsafe void yr(FixMonikerTool* self)
{
	axw((Bentley.Ustn.MstnElementSetTool*)self);
}

internal static unsafe void yu(ReplicationTool* self)
{
	axw((Bentley.Ustn.MstnElementSetTool*)self);
}

internal static unsafe void yx(BaseCSSelectTool* self)
{
	axw((Bentley.Ustn.MstnElementSetTool*)self);
}

internal static unsafe int yy(int* mayContinueP, uint filePos, msElementDescr* edP, void* userDataP)
{
	if (mayContinueP != null)
	{
		*mayContinueP = 1;
	}
	if (edP != null)
	{
		awx((Bentley.Ustn.Element.ElementAgenda*)userDataP, *(int*)((nint)edP + 20), *(int*)((nint)edP + 16), false);
	}
	return 0;
}

internal static unsafe void yz(BaseCSSelectTool* self)
{
	mdlState_startDefaultCommand();
}

internal static unsafe bool za(BaseCSSelectTool* self)
{
	return axk((Bentley.Ustn.MstnElementSetTool*)self);
}

internal static unsafe int zz(BaseDimManipulator* self)
{
	BaseDimManipulator* flagList = (BaseDimManipulator*)((nint)self + 24);
	if (aqg((std.ay*)flagList))
	{
		return -1;
	}
	return awl(aqh((std.ay*)flagList, 0u), (int)aqf((std.ay*)flagList));
}

internal static unsafe bool aaa(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	return !aoo((std.ax*)((nint)self + 8));
}

internal static unsafe void aab(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	aor((std.ax*)((nint)self + 8));
	aqj((std.ay*)((nint)self + 24));
	*(int*)((nint)self + 40) = 0;
	*(int*)((nint)self + 100) = -1;
}

internal static unsafe void aad(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, bool wentDown, int key)
{
	if (wentDown)
	{
		if (16 == key)
		{
			*(sbyte*)((nint)self + 97) = *(byte*)((nint)self + 97) == 0 ? (sbyte)1 : (sbyte)0;
		}
	}
}

internal static unsafe bool tj(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	BaseDimManipulator* pointList = (BaseDimManipulator*)((nint)self + 8);
	if (!aoo((std.ax*)pointList))
	{
		BaseDimManipulator* flagList = (BaseDimManipulator*)((nint)self + 24);
		if (!aqg((std.ay*)flagList))
		{
			return awn((int*)((nint)self + 40), bit((std.ay*)flagList, 0u), aop((std.ax*)pointList, 0u), (int)aon((std.ax*)pointList), 0, ev, 0, false);
		}
	}
	return false;
}

internal static unsafe bool aae(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	return 0 != *(int*)((nint)self + 40);
}

internal static unsafe void aaf(BaseDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.Viewport* viewport)
{
	BaseDimManipulator* pointList = (BaseDimManipulator*)((nint)self + 8);
	if (!aoo((std.ax*)pointList))
	{
		BaseDimManipulator* flagList = (BaseDimManipulator*)((nint)self + 24);
		if (!aqg((std.ay*)flagList))
		{
			awm(viewport, aop((std.ax*)pointList, 0u), bit((std.ay*)flagList, 0u), (int)aon((std.ax*)pointList), 0, 0, 0);
		}
	}
}

internal static unsafe int aai(BaseDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev, bool isDynamics)
{
	return 0;
}

internal static unsafe int aaj(BaseDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	return awp(elHandle, ev, (Bentley.Ustn.Element.IDragManipulator*)self);
}

internal static unsafe int aak(BaseDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	if (*(int*)((nint)self + 100) >= 0 && *(int*)((nint)self + 100) < (int)aon((std.ax*)((nint)self + 8)))
	{
		mdlAccuSnap_clear();
		axi(axg());
		return awq(elHandle, ev, (Bentley.Ustn.Element.IDragManipulator*)self);
	}
	return awq(elHandle, ev, (Bentley.Ustn.Element.IDragManipulator*)self);
}

internal static unsafe void aaq(LineDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	aun
	(
		(_dVec3d*)((nint)self + 104),
		1.000000000000000000000000000000,
		0.000000000000000000000000000000,
		0.000000000000000000000000000000
	);
	aui
	(
		(_dPoint3d*)((nint)self + 128),
		0.000000000000000000000000000000,
		0.000000000000000000000000000000,
		0.000000000000000000000000000000
	);
	*(sbyte*)((nint)self + 176) = 0;
	aui
	(
		(_dPoint3d*)((nint)self + 152),
		0.000000000000000000000000000000,
		0.000000000000000000000000000000,
		0.000000000000000000000000000000
	);
	aab((BaseDimManipulator*)self, elHandle);
}

internal static unsafe int aas(LineDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	int index = zz((BaseDimManipulator*)self);
	*(int*)((nint)self + 100) = index;
	if (index >= 0 && index < (int)aon((std.ax*)((nint)self + 8)))
	{
		LineDimManipulator* dimension = (LineDimManipulator*)((nint)self + 180);
		if (Bentley.Ustn.Relationship.DisplayDimension.DimType.LocateLine != bat(aif((cb*)dimension).Dimension))
		{
			return 32768;
		}
		aaw(self, aif((cb*)dimension).Dimension, elHandle, ev);
		return 0;
	}
	return 32768;
}

internal static unsafe int aat(LineDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	int index = *(int*)((nint)self + 100);
	if (index >= 0 && index < (int)aon((std.ax*)((nint)self + 8)))
	{
		mdlAccuSnap_clear();
		LineDimManipulator* dimension = (LineDimManipulator*)((nint)self + 180);
		if (Bentley.Ustn.Relationship.DisplayDimension.DimType.LocateLine != bat(aif((cb*)dimension).Dimension))
		{
			return 32768;
		}
		if (aaw(self, aif((cb*)dimension).Dimension, elHandle, ev))
		{
			bau(aif((cb*)dimension).Dimension, true);
			aif((cb*)dimension).SynchrToElement();
		}
		axi(axg());
		return 0;
	}
	return awq(elHandle, ev, (Bentley.Ustn.Element.IDragManipulator*)self);
}

internal static unsafe bool aax(LineDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	return *(byte*)((nint)self + 97) == 0 && (0 != *(int*)((nint)self + 40) || *(byte*)((nint)self + 176) != 0);
}

internal static unsafe bool aba(LineDimManipulator* self, _dPoint3d* startPt, _dPoint3d* endPt)
{
	LineDimManipulator* dimension = (LineDimManipulator*)((nint)self + 180);
	if (Bentley.Ustn.Relationship.DisplayDimension.DimType.LocateLine != bat(aif((cb*)dimension).Dimension))
	{
		return false;
	}
	if (!bay(aif((cb*)dimension).Dimension, startPt, endPt))
	{
		return false;
	}
	zt(startPt, true, false, aie((cb*)dimension));
	zt(endPt, true, false, aie((cb*)dimension));
	return true;
}

internal static unsafe bool abb(LineDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	*(sbyte*)((nint)self + 176) = 0;
	bool found = tj((BaseDimManipulator*)self, elHandle, ev);
	if (found)
	{
		return found;
	}
	LineDimManipulator* dimension = (LineDimManipulator*)((nint)self + 180);
	if (Bentley.Ustn.Relationship.DisplayDimension.DimType.LocateLine == bat(aif((cb*)dimension).Dimension))
	{
		int mode = *(byte*)((nint)self + 97) == 0 ? 2 : 3;
		if (zh((_dPoint3d*)((nint)self + 152), aln(ev), ev, (uint)mode, false, aie((cb*)dimension)))
		{
			*(sbyte*)((nint)self + 176) = 1;
			found = true;
		}
	}
	return found;
}

internal static unsafe void abi(ArcDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	aun
	(
		(_dVec3d*)((nint)self + 104),
		1.000000000000000000000000000000,
		0.000000000000000000000000000000,
		0.000000000000000000000000000000
	);
	aui
	(
		(_dPoint3d*)((nint)self + 128),
		0.000000000000000000000000000000,
		0.000000000000000000000000000000,
		0.000000000000000000000000000000
	);
	*(double*)((nint)self + 152) = 0.000000000000000000000000000000;
	*(sbyte*)((nint)self + 184) = 0;
	aui
	(
		(_dPoint3d*)((nint)self + 160),
		0.000000000000000000000000000000,
		0.000000000000000000000000000000,
		0.000000000000000000000000000000
	);
	aab((BaseDimManipulator*)self, elHandle);
}

internal static unsafe int abl(ArcDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	int index = *(int*)((nint)self + 100);
	if (index >= 0 && index < (int)aon((std.ax*)((nint)self + 8)))
	{
		ArcDimManipulator* dimension = (ArcDimManipulator*)((nint)self + 188);
		if (Bentley.Ustn.Relationship.DisplayDimension.DimType.LocateArc != bat(aif((cb*)dimension).Dimension))
		{
			return 32768;
		}
		abp(self, aif((cb*)dimension).Dimension, elHandle, ev);
		return awp(elHandle, ev, (Bentley.Ustn.Element.IDragManipulator*)self);
	}
	return 32768;
}

internal static unsafe int abm(ArcDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	int index = *(int*)((nint)self + 100);
	if (index >= 0 && index < (int)aon((std.ax*)((nint)self + 8)))
	{
		mdlAccuSnap_clear();
		ArcDimManipulator* dimension = (ArcDimManipulator*)((nint)self + 188);
		if (Bentley.Ustn.Relationship.DisplayDimension.DimType.LocateArc != bat(aif((cb*)dimension).Dimension))
		{
			return 32768;
		}
		if (abp(self, aif((cb*)dimension).Dimension, elHandle, ev))
		{
			bau(aif((cb*)dimension).Dimension, true);
			aif((cb*)dimension).SynchrToElement();
		}
		axi(axg());
		return 0;
	}
	return awq(elHandle, ev, (Bentley.Ustn.Element.IDragManipulator*)self);
}

internal static unsafe bool abq(ArcDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	return *(byte*)((nint)self + 97) == 0 && (0 != *(int*)((nint)self + 40) || *(byte*)((nint)self + 184) != 0);
}

internal static unsafe bool abu(ArcDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	*(sbyte*)((nint)self + 184) = 0;
	bool found = tj((BaseDimManipulator*)self, elHandle, ev);
	if (found)
	{
		return found;
	}
	ArcDimManipulator* dimension = (ArcDimManipulator*)((nint)self + 188);
	if (Bentley.Ustn.Relationship.DisplayDimension.DimType.LocateArc == bat(aif((cb*)dimension).Dimension))
	{
		int mode = *(byte*)((nint)self + 97) == 0 ? 2 : 3;
		if (zh((_dPoint3d*)((nint)self + 160), aln(ev), ev, (uint)mode, false, aie((cb*)dimension)))
		{
			*(sbyte*)((nint)self + 184) = 1;
			found = true;
		}
	}
	return found;
}

internal static unsafe bool abw(Bentley.Ustn.Element.ElemHandle* elHandle)
{
	if (!akn(elHandle))
	{
		return false;
	}
	return akp(elHandle) == 110;
}

internal static unsafe void acd(PointDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.Viewport* viewport)
{
	PointDimManipulator* pointList = (PointDimManipulator*)((nint)self + 8);
	if (!aoo((std.ax*)pointList))
	{
		PointDimManipulator* flagList = (PointDimManipulator*)((nint)self + 24);
		if (!aqg((std.ay*)flagList))
		{
			uint secondColor = (uint)(*(int*)((nint)self + 108));
			if (secondColor != 0u)
			{
				uint firstColor = (uint)(*(int*)((nint)self + 104));
				if (firstColor != 0u)
				{
					awm(viewport, aop((std.ax*)pointList, 0u), bit((std.ay*)flagList, 0u), (int)aon((std.ax*)pointList), 0, firstColor, secondColor);
				}
			}
		}
	}
}

internal static unsafe bool acg(PointDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	return 0 < *(int*)((nint)self + 40);
}

internal static unsafe bool aci(PointDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	PointDimManipulator* pointList = (PointDimManipulator*)((nint)self + 8);
	if (aoo((std.ax*)pointList))
	{
		return false;
	}
	return ach(self, aop((std.ax*)pointList, 0u));
}

internal static unsafe void acq(VectorDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	*(int*)((nint)self + 104) = -1;
}

internal static unsafe bool acr(VectorDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	uint index = 0u;
	VectorDimManipulator* pointList = (VectorDimManipulator*)((nint)self + 8);
	if (0u < aon((std.ax*)pointList))
	{
		do
		{
			if (aco(self, aln(ev), index, 0u, ev, false))
			{
				*(int*)((nint)self + 104) = (int)index;
				return true;
			}
			*(int*)((nint)self + 104) = -1;
			index = index + 2u;
		}
		while (index < aon((std.ax*)pointList));
	}
	return -1 != *(int*)((nint)self + 104);
}

internal static unsafe bool act(VectorDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	return -1 != *(int*)((nint)self + 104);
}

internal static unsafe int acw(VectorDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	return awp(elHandle, ev, (Bentley.Ustn.Element.IDragManipulator*)self);
}

internal static unsafe void ade(MonikerDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	MonikerDimManipulator* firstTransient = (MonikerDimManipulator*)((nint)self + 376);
	if (0 != *(int*)firstTransient)
	{
		mdlTransient_free((TransElemDescr**)firstTransient, 1);
	}
	MonikerDimManipulator* secondTransient = (MonikerDimManipulator*)((nint)self + 380);
	if (0 != *(int*)secondTransient)
	{
		mdlTransient_free((TransElemDescr**)secondTransient, 1);
	}
	*(int*)firstTransient = 0;
	*(int*)secondTransient = 0;
}

internal static unsafe bool adj(MonikerDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	return 0 != *(int*)((nint)self + 40);
}

internal static unsafe void adp(MonikerDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	aod((std.bf*)((nint)self + 104));
	*(long*)((nint)self + 160) = -1L;
	MonikerDimManipulator* faceList = (MonikerDimManipulator*)((nint)self + 124);
	if (0 != *(int*)faceList)
	{
		mdlKISolid_listDelete((void**)faceList);
		*(int*)faceList = 0;
	}
	MonikerDimManipulator* firstTransient = (MonikerDimManipulator*)((nint)self + 376);
	MonikerDimManipulator* secondTransient = (MonikerDimManipulator*)((nint)self + 380);
	if (0 != *(int*)firstTransient)
	{
		mdlTransient_free((TransElemDescr**)firstTransient, 1);
	}
	if (0 != *(int*)secondTransient)
	{
		mdlTransient_free((TransElemDescr**)secondTransient, 1);
	}
	*(int*)firstTransient = 0;
	*(int*)secondTransient = 0;
	*(int*)((nint)self + 128) = 0;
	mdlTMatrix_getIdentity((transform*)((nint)self + 168));
	mdlTMatrix_getIdentity((transform*)((nint)self + 264));
	*(int*)((nint)self + 360) = 0;
	*(int*)((nint)self + 364) = 0;
	*(int*)((nint)self + 368) = 0;
	*(int*)((nint)self + 372) = 0;
	aab((BaseDimManipulator*)self, elHandle);
}

internal static unsafe void adq(MonikerDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.Viewport* viewport)
{
	MonikerDimManipulator* pointList = (MonikerDimManipulator*)((nint)self + 8);
	if (!aoo((std.ax*)pointList))
	{
		MonikerDimManipulator* flagList = (MonikerDimManipulator*)((nint)self + 24);
		if (!aqg((std.ay*)flagList))
		{
			uint secondColor = (uint)(*(int*)((nint)self + 436));
			if (secondColor != 0u)
			{
				uint firstColor = (uint)(*(int*)((nint)self + 432));
				if (firstColor != 0u)
				{
					awm(viewport, aop((std.ax*)pointList, 0u), bit((std.ay*)flagList, 0u), (int)aon((std.ax*)pointList), 0, firstColor, secondColor);
				}
			}
		}
	}
}

internal static unsafe int ads(MonikerDimManipulator* self, void** ppFace, _dPoint3d* hitPoint, void* pBody, transform* invTransform, Bentley.Ustn.DgnModelRef* modelRef, _dPoint3d* testPoint, int view, bool IsDynamic)
{
	if (ppFace == null)
	{
		return 32768;
	}
	if (0 != adt(self, ppFace, hitPoint, (_dPoint3d*)((nint)self + 384), (_dPoint3d*)((nint)self + 408), pBody, view, invTransform, modelRef, IsDynamic))
	{
		adz(self, ppFace, hitPoint, pBody, invTransform, modelRef, testPoint, view, IsDynamic);
	}
	return 0 == *(int*)ppFace ? 32768 : 0;
}

internal static unsafe int adt(MonikerDimManipulator* self, void** ppFace, _dPoint3d* hitPoint, _dPoint3d* lastCursorPoint, _dPoint3d* lastTentativePoint, void* pBody, int view, transform* invTransform, Bentley.Ustn.DgnModelRef* modelRef, bool IsDynamic)
{
	if (ppFace == null || pBody == null)
	{
		return 32768;
	}
	if (0 == adu(self, ppFace, hitPoint, lastCursorPoint, lastTentativePoint, pBody, view, invTransform, modelRef, IsDynamic))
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
	return 32768;
}

internal static unsafe int aee(HistDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	return avz(*(int*)((nint)self + 124), elHandle, ev);
}

internal static unsafe bool aek(HistDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	uint histogram = (uint)(*(int*)((nint)self + 124));
	if (histogram != 0u)
	{
		zx(histogram, elHandle, ev);
	}
	return true;
}

internal static unsafe bool aem(HistDimManipulator* self, Bentley.Ustn.MstnButtonEvent* ev, Bentley.Ustn.Element.EditElemHandle* elHandle)
{
	return avv(*(int*)((nint)self + 124), ev, elHandle);
}

internal static unsafe int aen(HistDimManipulator* self, Bentley.Ustn.Element.EditElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	return avy(*(int*)((nint)self + 124), elHandle, ev);
}

internal static unsafe void aeq(HistDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	avw(*(int*)((nint)self + 124), elHandle, ev);
}

internal static unsafe bool aer(HistDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	return avu(*(int*)((nint)self + 124), elHandle, ev);
}

internal static unsafe void aes(HistDimManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	avx(*(int*)((nint)self + 124), elHandle, ev);
}

internal static unsafe void afc(LocatorManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	*(int*)((nint)self + 104) = 0;
}

internal static unsafe bool afd(LocatorManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle, Bentley.Ustn.MstnButtonEvent* ev)
{
	if (aey(self, aln(ev), 0u, ev, false))
	{
		*(int*)((nint)self + 104) = 1;
	}
	else if (afa(self, aln(ev), 0, 0u, ev, false))
	{
		*(int*)((nint)self + 104) = 2;
	}
	else if (afa(self, aln(ev), 1, 0u, ev, false))
	{
		*(int*)((nint)self + 104) = 3;
	}
	else if (afa(self, aln(ev), 2, 0u, ev, false))
	{
		*(int*)((nint)self + 104) = 4;
	}
	else
	{
		*(int*)((nint)self + 104) = 0;
	}
	return 0 != *(int*)((nint)self + 104);
}

internal static unsafe bool afe(LocatorManipulator* self, Bentley.Ustn.Element.ElemHandle* elHandle)
{
	return 0 != *(int*)((nint)self + 104);
}
}
