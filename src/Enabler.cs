/*
 * Supplies property pane rows for APM elements. The two object enablers register themselves with
 * PropertyManager by name when constructed, and each builds a fresh lightweight class for a node.
 * DataItemEnabler turns a feature's data items into rows, and LocatorEnabler adds base CS, origin,
 * angle and scale rows. Each row reads and writes through a variant built from its node or locator
 * component, and a successful write is copied back and then synchronised to the element.
 * ApmElementEnabler is registered as an element enabler; it finds the other two by name, collects
 * their instances for an APM element, and hands them on only when at least one is produced.
 */
using System;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.UI;

using Bentley.Interop.MicroStationDGN;
using Bentley.Properties;
using Bentley.MicroStation;
using Bentley.MicroStation.ECPropertyPane;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Internal.MicroStation.Collections;
using Bentley.Ustn.APM;
using Bentley.Ustn.Element;
using Bentley.Ustn.Relationship;

namespace Bentley.APModeling.Info
{
	#region NavPropertyEnabler definition
	/// <summary>
	/// IObjectPropertyEnabler (Navigator) class used by all ApmElementNode.
	/// </summary>
	internal abstract class NavPropertyEnabler : BaseObjectPropertyEnabler
	{
		#region static members
		/// <summary>
		/// Finds the class named after the feature node's tool name, creating it and adding it to
		/// the schema on first request; a DataItemNode is resolved to its parent feature. Returns
		/// null for a null schema or node, for a node that is neither kind, or for a feature with
		/// an empty tool name.
		/// </summary>
		static protected LightweightClass GetFeatureClass (IECSchema schema,
						  IDataNode node)
		{
			if (null != schema && null != node)
			{
				FeatureNode featureNode = node as FeatureNode;

				// may query for properties of a DataItemNode
				if (null == featureNode)
				{
					if (null != (node as DataItemNode))
					{
						// A data item whose parent is not a FeatureNode leaves featureNode null,
						// and null is returned just below.
						featureNode = node.Parent as FeatureNode;
					}
					if (null == featureNode)
					{
						return null;
					}
				}
				
				// class name has to be unique -- currently using the
				// tool name.
				if (! String.IsNullOrEmpty(featureNode.ToolName))
				{
					// The name has to match with the enabler's Name.
					string className = featureNode.ToolName;
					// A class added to the schema by an earlier call with the same tool name is
					// found here and reused rather than added again.
					LightweightClass lwClass = schema[className] as
											 LightweightClass;
					if (null == lwClass)
					{
						lwClass = new LightweightClass(className);
						schema.AddClass(lwClass);
					}
					return lwClass;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Same lookup-or-add as GetFeatureClass but with the fixed name "Locator", so the node
		/// only has to be non-null; its kind is not checked here.
		/// </summary>
		static protected LightweightClass GetLocatorClass (IECSchema schema,
						  IDataNode node)
		{
			if (null != schema && null != node)
			{
				LightweightClass lwClass = null;

				// The name has to match with the enabler's Name.
				string className = "Locator";
				lwClass = schema[className] as
						  LightweightClass;
				if (null == lwClass)
				{
					lwClass = new LightweightClass(className);
					schema.AddClass(lwClass);
				}
				return lwClass;
			}
			return null;
		}
		#endregion

		#region construction
		protected NavPropertyEnabler (string enablerName, string displayLabel)
					: base (enablerName, displayLabel)
		{
			// Registering only when no enabler of this name is present keeps a second construction
			// from adding a duplicate to the property manager.
			if (null == PropertyManager.Instance.GetObjectPropertyEnabler(this.Name))
			{
				PropertyManager.Instance.AddObjectPropertyEnabler (this);
			}
		}
		#endregion
	}
	#endregion

	/// <summary>
	/// Navigator Property Enabler handling DataItemNode.
	/// </summary>
	[InstanceOnLoad]
	#region DataItemEnabler definition
	internal partial class DataItemEnabler : NavPropertyEnabler
	{
		/// <summary>
		/// ApmElementEnabler looks this enabler up in PropertyManager by this exact string, so the
		/// two must stay equal.
		/// </summary>
		internal static string EnablerName = 
				"Lanbetor.APModeling.Info.DataItemEnabler";

		/// <summary>
		/// Internal name of the pane category that every data item row is placed in.
		/// </summary>
		internal static string CategoryName = "Input";

		#region construction
		/// <summary>
		/// Category instance passed to every row this enabler creates.
		/// </summary>
		private IECInstance m_category;
		
		public DataItemEnabler ()
						   : base (EnablerName, 
								  APModelingInfoApp.Instance.GetLocalizedString 
								  ("PROP_Enabler_DataItem")) 
		{
			// The category is created once per enabler, before any row exists, and is then
			// associated with this enabler.
			IECInstance category = ECPropertyPane.CreateCategory
						   (CategoryName, APModelingInfoApp.Instance.
						   GetLocalizedString("PROP_Category_Input"), null, 
						   100000, true);
			m_category = category;
			// accept association with enabler
			category.Enabler = this;

			// The row types must exist before GetProperties runs, because every row created later
			// refers to one of these fields.
			CreateTypes();
		}
        #endregion

		#region overrides
		/// <summary>
		/// Particular instances of the input type will have been built into
		/// lightweight properties that are given to this system. The 
		/// discrete instances are then summarized into the given 
		/// ecInstances parameter.
		/// </summary>
		/// @param[out] instances	the instances generated
		/// @param[in] object	input object (e.g. from DtDataEnablerElement)
		public override PropertyStatus GetProperties 
			(Bentley.ECObjects.Instance.ECInstanceList instances, object obj)
		{
			// A FeatureNode yields one row per visible child data item, and a DataItemNode yields
			// one row. Any other object, or a node that yields no rows, returns UnsupportedObject
			// and adds nothing to instances.
			if (null != instances && null != obj)
			{
				IDataNode node = obj as IDataNode;

				// The schema class is used only for its name here, but the call also adds it to
				// the schema if it was missing.
				LightweightClass lwClass = GetFeatureClass(Schema, node);
				if (null != node && null != lwClass)
				{
					// a class of its own for each instance: another request must not change this one's rows
					lwClass = new LightweightClass (lwClass.Name);
					// Children are loaded first so the loop below sees them.
					node.FillChildren();
					bool some = false;

					if (null != node as FeatureNode)
					{
						foreach (IDataNode iDataNode in node.Children)
						{
							DataItemNode child = iDataNode as 
										  		DataItemNode;
							// A child that is not a DataItemNode becomes null, and AddProperty
							// returns false for it. The non-short-circuit | still runs AddProperty
							// on every child after one succeeds; for example, children giving
							// false, true, false leave some true and the class with one row.
							some = AddProperty(lwClass, child) | some;
						}
					}
					else if (null != node as DataItemNode)
					{
						some = AddProperty(lwClass, node as DataItemNode);
					}
					
					// The single instance wraps the node that was passed in, whether it is a
					// feature or a data item.
					if (some)
					{
						// add instance for this class to output container
						instances.Add (lwClass.CreateInstance (node));
						return PropertyStatus.Success;
					}
				}
				return PropertyStatus.UnsupportedObject;
			}
			return PropertyStatus.UnsupportedObject;
		}
		#endregion

		#region methods which extend data for commands which don't specifically
		// store them.

		private bool AddProperty (LightweightClass lwClass, DataItemNode node)
		{
			// Chooses between the moniker and datum builders; both return false for a hidden item
			// or when no property could be built.
			if (null != lwClass && null != node)
			{
				if (node.IsMoniker)
				{
					return AddMonikerProperty (lwClass, node);
				}
				else
				{
					return AddDatumProperty (lwClass, node);
				}
			}
			return false;
		}
		
		private bool AddMonikerProperty (LightweightClass lwClass, DataItemNode node)
		{
			// Hidden or non-moniker items get no row.
			if (null != lwClass && null != node && node.IsVisible 
				&& node.IsMoniker)
			{
				// name has to be unique
				string propName = string.Format ("Moniker{0}", ((ushort)node.
					CurrentId));
				// want result sorted by instance id
				int priority = 1000 - node.CurrentId;
				bool readOnly = node.IsReadOnly;
				// In the event, we may want to offer for additional options 
				// within the value and within the value type provided to allow 
				// for showing things like tables and picklists.
				IDataOption option = node.DataOption;

				LightweightProperty lwProperty;

				// Static points become a 3D point row, and replicators become an integer row
				// carrying the item's option. Any other moniker becomes a string row that is
				// passed true for read-only, whatever IsReadOnly says.
				if (MonikerType.StaticPoint == node.MonikerType)
				{
					lwProperty = PropertyUtil.CreatePoint3dProperty (propName, 
								  node.Name, m_point3dMType, node, priority, 
								  m_category, readOnly);
				}
				// detect replicator
				else if (node.HasReplicator)
				{
					lwProperty = PropertyUtil.CreateIntProperty (propName, 
								  node.Name, m_replicatorType, node,
								  priority, m_category, readOnly, option);
				}
				else 
				{
					lwProperty = PropertyUtil.CreateProperty (propName, 
								 node.Name, m_stringType, node, priority, 
								 m_category, true);
				}
				// A null property from PropertyUtil leaves the class unchanged and counts as no
				// row.
				if (null != lwProperty)
				{
					lwClass.Add ((IECProperty)lwProperty);
					return true;
				}
				return false;
			}
			return false;
		}
		#endregion
		#region delegates - values between lw properties and apm data items
		/// <summary>
		/// Callback that runs against a variant built from an item; its result says whether the
		/// read or the change succeeded.
		/// </summary>
		private unsafe delegate bool VariantEdit (MSVariantEx* variant);

		// the item's value in a variant, read or changed; a change goes to the element
		private static unsafe bool UseVariant (object propData, VariantEdit edit, 
						  bool write)
		{
			// Builds the variant from the data item and runs edit. For a write, a successful
			// result is copied into the node and the node is synchronised to its element. The
			// variant is destructed after edit returns, on both the read and the write path.
			DataItemNode node = propData as DataItemNode;
			if (null == node)
			{
				return false;
			}
			MSVariantEx variant;
			Module1.MSVariantExConstruct (&variant, node);
			bool done = edit (&variant);
			// A failed edit writes nothing back; after a successful write, the result becomes
			// whatever SynchrToElement returns.
			if (done && write)
			{
				node.SetVariant ((MSVariant*)&variant);
				done = node.SynchrToElement ();
			}
			Module1.MSVariantExDestruct (&variant);
			return done;
		}

		private unsafe Int32Ex GetInt32Delegate (object instanceData, object propData, 
							   int arrayIndex, IECPropertyValue propValue)
		{
			// The value starts at 0 and is returned as is when propData is not a data item,
			// because UseVariant's result is not checked here.
			Int32Ex value = new Int32Ex (0, null);
			UseVariant (propData, variant => Module1.MSVariantExGetInt32 (variant, value, false), false);
			return value;
		}

		private unsafe void SetInt32Delegate (object instanceData, object propData, 
							   int arrayIndex, IECPropertyValue propValue, Int32Ex value)
		{
			// Passing write as true stores the changed variant in the node and synchronises it to
			// the element.
			UseVariant (propData, variant => Module1.MSVariantExSetInt32 (variant, value, true), true);
		}

		private unsafe DoubleEx GetDoubleDelegate (object instanceData, object propData, 
							   int arrayIndex, IECPropertyValue propValue)
		{
			DoubleEx value = new DoubleEx (0.0, null);
			UseVariant (propData, variant => Module1.MSVariantExGetDouble (variant, value, false), false);
			return value;
		}

		private unsafe void SetDoubleDelegate (object instanceData, object propData, 
							   int arrayIndex, IECPropertyValue propValue, DoubleEx value)
		{
			UseVariant (propData, variant => Module1.MSVariantExSetDouble (variant, value, true), true);
		}

		private unsafe string GetStringDelegate (object instanceData, object propData, 
							   int arrayIndex, IECPropertyValue propValue)
		{
			// The value stays empty when propData is not a data item; otherwise the edit reports
			// success whatever the variant's type.
			string value = string.Empty;
			UseVariant (propData, variant => 
			{
				value = Module1.MSVariantExGetStringValue (variant, true, false);
				return true;
			}, false);
			return value;
		}

		private unsafe void SetStringDelegate (object instanceData, object propData, 
							   int arrayIndex, IECPropertyValue propValue, string value)
		{
			UseVariant (propData, variant => 
			{
				// String, file name and script variants take the text as is; any other type is
				// parsed from the text, and that parse result decides whether anything is written
				// back.
				MSVariant* var = (MSVariant*)variant;
				MSVariant.VARTYPE type = MSVariant.GetType (var);
				if (MSVariant.VARTYPE.String == type || MSVariant.VARTYPE.FileName == type 
					|| MSVariant.VARTYPE.Script == type)
				{
					var->SetString (value);
					return true;
				}
				return Module1.MSVariantExSetFromString (variant, value, true);
			}, true);
		}

		private unsafe bool GetBooleanDelegate (object instanceData, object propData, 
							   int arrayIndex, IECPropertyValue propValue)
		{
			bool value = false;
			UseVariant (propData, variant => 
			{
				// Any nonzero integer reads as true.
				value = 0 != Module1.MSVariant_GetInt ((MSVariant*)variant);
				return true;
			}, false);
			return value;
		}

		private unsafe void SetBooleanDelegate (object instanceData, object propData, 
							   int arrayIndex, IECPropertyValue propValue, 
							   bool value)
		{
			UseVariant (propData, variant => 
			{
				Module1.MSVariant_SetBoolean ((MSVariant*)variant, value);
				return true;
			}, true);
		}

		// one component (IndexOf3d) of a point, vector or rotation
		private static unsafe DoubleEx GetComponentDelegate (object instanceData, object propData, int arrayIndex, IECPropertyValue propValue)
		{
			// The value stays null when propData is not a data item, unlike the scalar getters,
			// which start from zero.
			DoubleEx value = null;
			UseVariant (propData, variant => 
			{
				// This one getter serves points, vectors and rotations; IndexOf3d of the row's
				// data picks which component is read.
				value = Module1.MSVariantExGetComponent (variant, IndexOf3d (propData));
				return true;
			}, false);
			return value;
		}

		private static unsafe void SetComponentDelegate (object instanceData, object propData, int arrayIndex, IECPropertyValue propValue, DoubleEx component)
		{
			UseVariant (propData, variant => Module1.MSVariantExSetComponent (variant, IndexOf3d (propData), component, true), true);
		}

		/// <summary>
		/// Component index for a 3D row: 0 when propData carries no IPropertyData, and negative
		/// values are clamped, so -1 gives 0 while 2 stays 2. LocatorEnabler reuses this rule for
		/// origin rows.
		/// </summary>
		internal static int IndexOf3d (object propData)
		{
			IPropertyData data = propData as IPropertyData;
			return null == data ? 0 : Math.Max (0, data.IndexOf3d);
		}

		// the row of a data item that is not a moniker, by the type of its value
		private unsafe bool AddDatumProperty (LightweightClass lwClass, DataItemNode node)
		{
			// Null inputs and hidden items add no row.
			if (null == lwClass || null == node || !node.IsVisible)
			{
				return false;
			}
			// name has to be unique
			string propName = string.Format ("Datum{0}", ((ushort)node.CurrentId));
			// want result sorted by instance id
			int priority = 1000 - node.CurrentId;
			bool readOnly = node.IsReadOnly;
			IDataOption option = node.DataOption;

			// The variant is read only to learn the value's type and is freed straight away; the
			// row reads live values later through the delegates.
			MSVariant* var = MSVariant.Create ();
			node.GetVariant (var);
			MSVariant.VARTYPE type = MSVariant.GetType (var);
			// The current value as text, used only as the starting value of the file picker row.
			string text = node.ValueString;
			MSVariant.Free (var);

			LightweightProperty lwProperty;
			// The variant type picks the row kind. Int32 and ArraySize share integer rows, and
			// Double, Distance and Angle share the double accessors but use different property
			// builders. Any other type becomes a string row over m_defaultType, which has no
			// setter, and is passed true for read-only.
			switch (type)
			{
				case MSVariant.VARTYPE.Boolean:
					lwProperty = PropertyUtil.CreateBooleanProperty (propName, node.Name, m_booleanType, node, priority, m_category, readOnly);
					break;
				case MSVariant.VARTYPE.Int32:
				case MSVariant.VARTYPE.ArraySize:
					lwProperty = PropertyUtil.CreateIntProperty (propName, node.Name, m_int32Type, node, priority, m_category, readOnly, option);
					break;
				case MSVariant.VARTYPE.Double:
					lwProperty = PropertyUtil.CreateDoubleProperty (propName, node.Name, m_doubleType, node, priority, m_category, readOnly, option);
					break;
				case MSVariant.VARTYPE.Distance:
					lwProperty = PropertyUtil.CreateDistanceProperty (propName, node.Name, m_doubleType, node, priority, m_category, readOnly, option);
					break;
				case MSVariant.VARTYPE.Angle:
					lwProperty = PropertyUtil.CreateAngleProperty (propName, node.Name, m_doubleType, node, priority, m_category, readOnly, option);
					break;
				case MSVariant.VARTYPE.Point:
					lwProperty = PropertyUtil.CreatePoint3dProperty (propName, node.Name, m_point3dDType, node, priority, m_category, readOnly);
					break;
				case MSVariant.VARTYPE.Vector:
					lwProperty = PropertyUtil.CreateDouble3dProperty (propName, node.Name, m_vectorType, node, priority, m_category, readOnly);
					break;
				case MSVariant.VARTYPE.RotMatrix:
					lwProperty = PropertyUtil.CreateAngle3dProperty (propName, node.Name, m_angle3dType, node, priority, m_category, readOnly);
					break;
				case MSVariant.VARTYPE.String:
					lwProperty = PropertyUtil.CreateProperty (propName, node.Name, m_stringType, node, priority, m_category, readOnly);
					break;
				case MSVariant.VARTYPE.FileName:
					lwProperty = PropertyUtil.CreateFilePickerProperty (propName, node.Name, m_stringType, node, priority, m_category, readOnly, text, null);
					break;
				default:
					lwProperty = PropertyUtil.CreateProperty (propName, node.Name, m_defaultType, node, priority, m_category, true);
					break;
			}
			if (null != lwProperty)
			{
				lwClass.Add ((IECProperty)lwProperty);
				return true;
			}
			return false;
		}
		#endregion

		#region CreateTypes - set up conversions between lw properties and apm
		/// <summary>
		/// Binds each row type to its accessors on this instance. Vector, rotation and both point
		/// types are separate type objects that share the component getter and setter.
		/// m_defaultType is given a getter only.
		/// </summary>
		private void CreateTypes ()
		{
			m_int32Type = new LightweightInt32ExType (GetInt32Delegate, 
							SetInt32Delegate);
			m_doubleType = new LightweightDoubleExType (GetDoubleDelegate, 
							SetDoubleDelegate);
			m_stringType = new LightweightStringType (GetStringDelegate, 
							SetStringDelegate);
			m_booleanType = new LightweightBooleanType (GetBooleanDelegate, 
							SetBooleanDelegate);
			m_vectorType = new LightweightDoubleExType (GetComponentDelegate, 
							SetComponentDelegate);
			m_angle3dType = new LightweightDoubleExType (GetComponentDelegate, 
							SetComponentDelegate);
			m_point3dDType = new LightweightDoubleExType (GetComponentDelegate, 
							SetComponentDelegate);
			m_point3dMType = new LightweightDoubleExType (GetComponentDelegate, 
							SetComponentDelegate);
			m_replicatorType = new LightweightInt32ExType (GetInt32Delegate, 
							SetInt32Delegate);
			m_defaultType = new LightweightStringType (GetStringDelegate, 
							null);
		}
		#endregion

		private LightweightInt32ExType     m_int32Type;
		private LightweightDoubleExType    m_doubleType;
		private LightweightStringType      m_stringType;
		private LightweightStringType      m_defaultType;
		private LightweightBooleanType     m_booleanType;
		private LightweightDoubleExType    m_vectorType;
		private LightweightDoubleExType    m_angle3dType;
		private LightweightDoubleExType    m_point3dDType;
		private LightweightDoubleExType    m_point3dMType;
		private LightweightInt32ExType     m_replicatorType;

		/// <summary>
		/// Schema that GetFeatureClass adds tool-name classes to; GetProperties builds a new class
		/// from each one's name for every instance.
		/// </summary>
		private IECSchema m_schema = new ECSchema("ApmDataSchema", 1, 0,
			"Lanbetor.APModeling.Info");

		#region IObjectPropertyEnabler implementation
		public override IECSchema Schema { get { return m_schema; } }
		#endregion
	}
	#endregion

	/// <summary>
	/// Navigator Property Enabler handling ApmLocatorInfo.
	/// </summary>
	[InstanceOnLoad]
	#region LocatorEnabler definition
	internal partial class LocatorEnabler : NavPropertyEnabler	
	{
		/// <summary>
		/// ApmElementEnabler looks this enabler up by this exact string.
		/// </summary>
		internal static string EnablerName = 
				"Lanbetor.APModeling.Info.LocatorEnabler";

		#region construction
		private IECInstance m_category;
		
		public LocatorEnabler ()
						   : base (EnablerName, 
								   APModelingInfoApp.Instance.GetLocalizedString 
								   ("PROP_Enabler_Locator"))
		{
			// Category that all four locator rows are placed in; it is created once and associated
			// with this enabler.
			IECInstance category = ECPropertyPane.CreateCategory
						   ("Locator", APModelingInfoApp.Instance.
						   GetLocalizedString("PROP_Category_Locator"), null, 
						   100000, true);
			m_category = category;

			// accept association with enabler
			category.Enabler = this;

			CreateTypes();
		}
		#endregion

		#region overrides
		/// <summary>
		/// Particular instances of the input type will have been built into
		/// lightweight properties that are given to this system. The 
		/// discrete instances are then summarized into the given 
		/// ecInstances parameter.
		/// </summary>
		/// @param[out] instances	the instances generated
		/// @param[in] object	input object (e.g. from DtDataEnablerElement)
		public override PropertyStatus GetProperties 
			(ECInstanceList instances, object obj)
		{
			// Finds the element node that owns the locator: the node itself when it is an
			// ApmElemNode, otherwise the element node of its feature. Adds one instance with the
			// four locator rows, which are read-only when locked.
			if (null != instances && null != obj)
			{
				IDataNode node = obj as IDataNode;

				LightweightClass lwClass = GetLocatorClass(Schema, node);
				if (null != node && null != lwClass)
				{
					// a class of its own for each instance: another request must not change this one's rows
					lwClass = new LightweightClass (lwClass.Name);
					node.FillChildren();
					ApmElemNode elemNode = node as ApmElemNode;

					// either explicitly locked or locked by the manager

					bool locked = node.IsLocked || 
								(Bentley.Ustn.APM.LocatorOption.
								AlwaysLocked == GetLocatorOption());
					
					if (null == elemNode)
					{
						FeatureNode featureNode = InfoUtil.GetFeatureNode(node);
						if (null != featureNode)
						{
							elemNode = featureNode.ElementNode;

							// when locked to manager, want modelID so then
							// not necessary to access node with (0,0)
							if (Bentley.Ustn.APM.LocatorOption.OnlyLocked
								 == GetLocatorOption())
							{
								locked = locked || (featureNode.CurrentId > 0 
								|| !featureNode.IsPrimitive);
							}
						}
					
						// A node with no feature, or a feature with no element node, has no
						// locator to show.
						if (null == elemNode)
						{
							return PropertyStatus.UnsupportedObject;
						}
					}
					if (! AddProperty (lwClass, elemNode, locked))
					{
						return PropertyStatus.UnsupportedObject;
					}
					
					// The instance wraps the element node, not the node that was asked about.
					instances.Add (lwClass.CreateInstance (elemNode));
					return PropertyStatus.Success;
				}
				return PropertyStatus.UnsupportedObject;
			}
			return PropertyStatus.UnsupportedObject;
		}
		#endregion
		#region methods which extend data for commands which don't specifically
		// store them.

		#region delegates - values between lw properties and the locator
		private unsafe delegate bool LocatorEdit (MSVariantEx* variant);

		// the locator component's value in a variant, read or changed; a change goes to the element
		private static unsafe bool UseLocator (object propData, LocatorEdit edit,
						  bool write)
		{
			// Works like UseVariant, but the variant comes from a locator component. A successful
			// write sets only that component's part of the transform and then synchronises the
			// component's element node.
			LocatorComponent loc = propData as LocatorComponent;
			if (null == loc)
			{
				return false;
			}
			MSVariantEx variant;
			Module1.MSVariantExConstruct (&variant, loc);
			bool done = edit (&variant);
			if (done && write)
			{
				MSVariant* var = (MSVariant*)&variant;
				// Only the argument that matches the component's type receives the variant, and
				// the other two get null; a BaseCS component passes null for all three.
				Module1.LocatorExSetTransform (loc.Locator,
					LocatorComponent.ComponentType.Origin == loc.Component ? var : null,
					LocatorComponent.ComponentType.Angle == loc.Component ? var : null,
					LocatorComponent.ComponentType.Scale == loc.Component ? var : null);
				done = loc.ElementNode.SynchrToElement ();
			}
			Module1.MSVariantExDestruct (&variant);
			return done;
		}

		private unsafe DoubleEx GetOriginDelegate (object instanceData, object propData, 
							   int arrayIndex, IECPropertyValue propValue)
		{
			// The value stays null when propData is not a locator component.
			DoubleEx value = null;
			UseLocator (propData, variant => 
			{
				// IndexOf3d picks which origin component this row shows.
				value = Module1.MSVariantExGetComponent (variant, DataItemEnabler.IndexOf3d (propData));
				return true;
			}, false);
			return value;
		}

		private unsafe void SetOriginDelegate (object instanceData, object propData, 
							   int arrayIndex, IECPropertyValue propValue, DoubleEx component)
		{
			UseLocator (propData, variant => Module1.MSVariantExSetComponent (variant, DataItemEnabler.IndexOf3d (propData), component, true), true);
		}

		// the angle or the scale
		private unsafe DoubleEx GetDoubleDelegate (object instanceData, object propData, 
							   int arrayIndex, IECPropertyValue propValue)
		{
			// The value stays zero when propData is not a locator component.
			DoubleEx value = new DoubleEx (0.0, null);
			UseLocator (propData, variant => Module1.MSVariantExGetDouble (variant, value, false), false);
			return value;
		}

		private unsafe void SetDoubleDelegate (object instanceData, object propData, 
							   int arrayIndex, IECPropertyValue propValue, DoubleEx value)
		{
			UseLocator (propData, variant => Module1.MSVariantExSetDouble (variant, value, true), true);
		}

		// the world, a named ACS, or an APM element
		private unsafe void SetBaseCSDelegate (object instanceData, object propData, 
							   int arrayIndex, IECPropertyValue propValue, BaseCS value)
		{
			// Turns the chosen base into a persistent path. A local CS becomes "ACS:" plus its
			// text, so an ACS named Top gives "ACS:Top", and an APM element becomes "APM:" plus
			// its element id; any other type leaves the path empty. An APM choice with no element
			// starts the selection tool and writes nothing.
			LocatorComponent loc = propData as LocatorComponent;
			if (null == loc || null == value)
			{
				return;
			}
			string path = string.Empty;
			if (BaseCS.CSType.LocalCS == value.Type)
			{
				path = "ACS:" + value.Text;
			}
			else if (BaseCS.CSType.Apm == value.Type)
			{
				if (null == value.Element)
				{
					Module1.BaseCSSelectToolStart (loc);
					return;
				}
				path = "APM:" + value.Element.ElementID;
			}
			// The path is set on the locator before the element node is synchronised, so the sync
			// carries the new base.
			Module1.LocatorExSetPath (loc.Locator, PersistentElementPath.Create (path));
			loc.ElementNode.SynchrToElement ();
		}

		/// <summary>
		/// The manager's option is read again on every call, so a change applies to the next
		/// GetProperties.
		/// </summary>
		private LocatorOption GetLocatorOption ()
		{
			return MainModule.GetLocatorOption ();
		}

		// the base CS, origin, angle and scale rows
		private bool AddProperty (LightweightClass lwClass, ApmElemNode elemNode, 
								 bool locked)
		{
			if (null == lwClass || null == elemNode)
			{
				return false;
			}
			LocatorComponent baseCS = new LocatorComponent (elemNode, LocatorComponent.ComponentType.BaseCS);
			LocatorComponent origin = new LocatorComponent (elemNode, LocatorComponent.ComponentType.Origin);
			LocatorComponent angle = new LocatorComponent (elemNode, LocatorComponent.ComponentType.Angle);
			LocatorComponent scale = new LocatorComponent (elemNode, LocatorComponent.ComponentType.Scale);
			LightweightProperty[] properties = 
			{
				PropertyUtil.CreateBaseCSProperty ("BaseCS", baseCS.Name, m_baseCSType, baseCS, 4, m_category, locked),
				PropertyUtil.CreatePoint3dProperty ("Origin", origin.Name, m_originType, origin, 3, m_category, locked),
				PropertyUtil.CreateAngleProperty ("Angle", angle.Name, m_angleType, angle, 2, m_category, locked, null),
				PropertyUtil.CreateDoubleProperty ("Scale", scale.Name, m_scaleType, scale, 1, m_category, locked, null),
			};
			foreach (LightweightProperty property in properties)
			{
				if (null == property)
				{
					return false;
				}
				lwClass.Add ((IECProperty)property);
			}
			return true;
		}
		#endregion

		#region CreateTypes - set up conversions between lw properties and data
		/// <summary>
		/// Returns null when propData is not a locator component; otherwise the component supplies
		/// its own base.
		/// </summary>
		private BaseCS GetBaseCSDelegate (object instanceData, 
									object propData, int arrayIndex, 
									IECPropertyValue propValue)
		{
			LocatorComponent loc = propData as LocatorComponent;
			if (null == loc)
			{
				return null;
			}
			return loc.GetBaseCS();
		}
		
		/// <summary>
		/// Angle and scale share the same double accessors; UseLocator tells them apart by the
		/// component held in each row's data.
		/// </summary>
		private void CreateTypes ()
		{
			m_originType = new LightweightDoubleExType (GetOriginDelegate, 
							SetOriginDelegate);
			m_angleType = new LightweightDoubleExType (GetDoubleDelegate, 
							SetDoubleDelegate);
			m_scaleType = new LightweightDoubleExType (GetDoubleDelegate, 
							SetDoubleDelegate);
			m_baseCSType = new LightweightBaseCSType (GetBaseCSDelegate, 
							SetBaseCSDelegate);
		}
		#endregion
		#endregion

		private LightweightDoubleExType		m_originType;
		private LightweightDoubleExType    m_angleType;
		private LightweightDoubleExType		m_scaleType;
		private LightweightBaseCSType		m_baseCSType;

		/// <summary>
		/// Schema that GetLocatorClass adds the single "Locator" class to.
		/// </summary>
		private IECSchema m_schema = new ECSchema("ApmLocatorSchema", 1, 0,
			"Lanbetor.APModeling.Info");

		#region IObjectPropertyEnabler implementation
		public override IECSchema Schema { get { return m_schema; } }
		#endregion
	}
	#endregion

	/// <summary>
	/// Element enabler for Item Properties of ApmElement opened in an editor.
	/// </summary>
	[InstanceOnLoad]
	#region ApmElementEnabler definition
	internal class ApmElementEnabler : 
										BaseElementPropertyEnabler
	{
		/// <summary>
		/// Name used to register this enabler as an element property enabler.
		/// </summary>
		internal static string EnablerName = 
				"Lanbetor.APModeling.Info.ApmElementEnabler";

		#region construction
		/// <summary>
		/// Checks by name through PropertyUtil before adding, so a second construction does not
		/// register again.
		/// </summary>
		public ApmElementEnabler ()
							: base (EnablerName, 
								  APModelingInfoApp.Instance.GetLocalizedString 
								  ("PROP_Enabler_ApmElem"))
		{
			if (null == PropertyUtil.GetElementEnabler(this.Name))
			{	
				PropertyManager.Instance.AddElementPropertyEnabler (this);
			}
		}
		#endregion

		#region overrides
		/// <summary>
		/// Provides instances of ECClass's that describe the appearance of a 
		/// tabular property pane that viewers of the source item can use to 
		/// view the object without knowing the source type.
		/// </summary>
		public override PropertyStatus GetProperties
				(ECInstanceList instances, Bentley.Internal.MicroStation.Elements.Element element, 
				ECPropertyPane.PropertyCategory category)
		{
			// Only APM elements are handled; the node built for the element is expanded by the
			// locator and data item enablers.
			if (null != instances && null != element)
			{
				ElementEx elemEx = new ElementEx(element);
				if (! elemEx.IsApm)
				{
					return PropertyStatus.UnsupportedObject;
				}
				ElementNode node = ElementNode.CreateNode(elemEx);
				if (null == node)
				{
					return PropertyStatus.UnsupportedObject;
				}
				
				// change to use local copy to validate elements. We want
				// all of the elements before we add anything to this
				// collection.
				ECInstanceList list = new ECInstanceList();
				if (AddProperty(list, node, category) && list.Count > 0)
				{
					foreach (IECInstance instance in list)
					{
						// may avoid messy case of assuming all properties
						// derive from same schema...
						if (null != instance 
							&& null !=  instance.ClassDefinition)
						{
							// A class that has no owning schema is added to this schema only if no
							// class of that name is there yet.
							if (null == instance.ClassDefinition.Schema
								&& null == Schema[instance.ClassDefinition.Name])
							{
								Schema.AddClass (instance.ClassDefinition);
							}

							// Every non-null instance with a class is passed to the caller,
							// whether or not its class was added here.
							instances.Add(instance);
						}
					}
					return PropertyStatus.Success;
				}
				return PropertyStatus.UnsupportedObject;
			}
			return PropertyStatus.UnsupportedObject;

		}
		#endregion
		#region subpart enablers

		/// <summary>
		/// Looked up by name on first use and then cached; while no enabler of that name is
		/// registered it stays null and the lookup is tried again next time.
		/// </summary>
		private IObjectPropertyEnabler LocatorEnabler
		{
			get
			{
				if (null == m_locatorEnabler)
				{
					m_locatorEnabler = PropertyManager.Instance.
										GetObjectPropertyEnabler
										(Bentley.APModeling.Info.LocatorEnabler.EnablerName);
				}
				return m_locatorEnabler;
			}
		}
		
		/// <summary>
		/// Same lazy lookup as LocatorEnabler, for the data item enabler's name.
		/// </summary>
		private IObjectPropertyEnabler DataItemEnabler
		{
			get
			{
				if (null == m_dataItemEnabler)
				{
					m_dataItemEnabler = PropertyManager.Instance.
										GetObjectPropertyEnabler
										(Bentley.APModeling.Info.DataItemEnabler.EnablerName);
				}
				return m_dataItemEnabler;
			}
		}
		#endregion

		#region methods which extend data for commands which don't specifically
		// store them.
		private bool AddProperty(ECInstanceList instances, ElementNode node, 
								ECPropertyPane.PropertyCategory category)
		{
			// Only an ApmElemNode is expanded; any other element node gives false, and
			// GetProperties then reports UnsupportedObject.
			if (null != instances && null != node)
			{
				bool some = false;

				// if we have an element with multiple NodeIds underneath,
				// we may have to loop through them to get all the
				// potentially visible ApmElemNodes
				// 
				if (null != node as ApmElemNode)
				{
					some = AddProperty(instances, node as ApmElemNode, 
									   category);
				}
				return some;
			}
			return false;
		}

		private bool AddProperty(ECInstanceList instances, ApmElemNode node, 
								ECPropertyPane.PropertyCategory category)
		{
			if (null != instances && null != node)
			{
				// prune nodeIds without any features or points that are visible
				bool some = false;
				// Locator rows are requested first, then one data item request is made for each
				// child node.
				if (null != LocatorEnabler)
				{
					some = (PropertyStatus.Success == LocatorEnabler.
						GetProperties(instances, node));
				}

				if (null != DataItemEnabler)
				{
					// We would plan to pass this dataItem node requests
					// even if we were in the loop on featureNodes
				
					foreach (IDataNode child in node.Children)
					{
						// some sits after || so that every child is still sent to the data item
						// enabler after one has succeeded.
						some = ((PropertyStatus.Success == DataItemEnabler.
								GetProperties(instances, child)) ?
								true : false) 
							 || some;
					}
				}
				
				return some;
			}
			return false;
		}
		#endregion

		private IECSchema m_schema = new ECSchema("ApmElementSchema", 1, 0,
			"Lanbetor.APModeling.Info");
		/// <summary>
		/// Both fields are filled on first use by the properties above.
		/// </summary>
		private IObjectPropertyEnabler m_locatorEnabler;
		private IObjectPropertyEnabler m_dataItemEnabler;

		#region IObjectPropertyEnabler implementation
		public override IECSchema Schema { get { return m_schema; } }
		#endregion
	}
	#endregion
}
