/*
 * Builds lightweight EC properties for the property pane and attaches to each an extended type
 * that sets its type converter, its WinForms editor and its value-UI handler. Each public Create
 * method checks its inputs and calls CreateProperty for the name, label, read-only flag, priority
 * and category. It then applies any min, max and standard values and attaches the matching
 * extended type. Point, vector and rotation properties first get a struct class whose X, Y and,
 * when 3D, Z members each hold a clone of the property data tagged with its component index. The
 * extended types are static, created on first use and shared by every property. For expression
 * properties, the value-UI handler adds a pane item whose click opens an editor.
 */
namespace Bentley.APModeling.Info
{
	using System;
	using System.Collections;
	using System.IO;

	using Bentley.Collections.Generic;
	using Bentley.ECObjects.Instance;
	using Bentley.ECObjects.Schema;
	using Bentley.ECObjects.Lightweight;
	using Bentley.ECObjects.UI;
	using Bentley.Properties;

	/// <summary>
	/// 用于创建属性。
	/// </summary>
	internal sealed class PropertyUtil
	{
        /// <summary>
        /// 角度类型的属性编辑框
        /// </summary>
        private static IECInstance s_angleTypeEditor;

        // 整数类型的属性编辑框
        private static IECInstance s_integerTypeEditor;

        // 距离类型的属性编辑框
        private static IECInstance s_distanceTypeEditor;

        // 浮点类型的属性编辑框
        private static IECInstance s_doubleTypeEditor;

        // 点类型的属性编辑框
        private static IECInstance s_point3dTypeEditor;
        /// <summary>
        /// Caches for the X, Y and Z member editors of a point struct. Like every editor field
        /// here, each starts null, is filled once by its getter and is then shared by all
        /// properties that use it.
        /// </summary>
        private static IECInstance s_pointXTypeEditor;
        private static IECInstance s_pointYTypeEditor;
        private static IECInstance s_pointZTypeEditor;

        // 向量类型的属性编辑框
        private static IECInstance s_double3dTypeEditor;
        /// <summary>
        /// Caches for the X, Y and Z member editors of a vector struct, filled by the
        /// DoubleXTypeEditor, DoubleYTypeEditor and DoubleZTypeEditor getters.
        /// </summary>
        private static IECInstance s_doubleXTypeEditor;
        private static IECInstance s_doubleYTypeEditor;
        private static IECInstance s_doubleZTypeEditor;

        // 旋角类型的属性编辑框
        private static IECInstance s_angle3dTypeEditor;
        /// <summary>
        /// Caches for the X, Y and Z member editors of a rotation struct, filled by the
        /// AngleXTypeEditor, AngleYTypeEditor and AngleZTypeEditor getters.
        /// </summary>
        private static IECInstance s_angleXTypeEditor;
        private static IECInstance s_angleYTypeEditor;
        private static IECInstance s_angleZTypeEditor;

        /// <summary>
        /// Cache for the path-picker extended type. Unlike the numeric editors, it registers
        /// neither a type converter nor the value-UI handler.
        /// </summary>
        private static IECInstance s_filePickerTypeEditor;

        /// <summary>
        /// Cache for the extended type that CreateBaseCSProperty attaches, built by the
        /// BaseCSTypeEditor getter.
        /// </summary>
        private static IECInstance s_baseCSTypeEditor;

		#region // Constructor
		/// <summary>
		/// Private because every member is static, so the class is only reached through its static
		/// methods and never instantiated.
		/// </summary>
		private PropertyUtil()
		{
		}
		#endregion

		#region // Utility (Private)

        /// <summary>
        /// 整数类型的属性编辑框
        /// </summary>
        private static IECInstance IntegerTypeEditor
        {
            // Creates the extended type on the first read and returns the cached object on every
            // later read. All integer properties therefore share one instance, and any setting
            // made on it reaches each of them.
            get
            {
                if (null == s_integerTypeEditor)
                {
                    // The string names the extended type. The converter, editor and handler
                    // registered next decide how the pane shows and edits values that carry it.
                    s_integerTypeEditor = ECPropertyPane.CreateExtendedType("IntegerTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_integerTypeEditor, typeof(IntegerTypeConverter));
                    // StandardUITypeEditor is the same class whose SetStandardValues
                    // CreateIntProperty calls when the option supplies standard values.
                    ECPropertyPane.SetExtendedTypeWinFormUIEditor(s_integerTypeEditor, typeof(StandardUITypeEditor));
                    // 添加属性页面快捷键菜单
                    ECPropertyPane.SetExtendedTypePropertyValueUIHandler(s_integerTypeEditor, new System.Drawing.Design.PropertyValueUIHandler(PropertyValueUIHandler));
                }

                // After the first call the field is non-null, so this line returns the cached
                // instance without registering anything again.
                return s_integerTypeEditor;
            }
        }

        /// <summary>
        /// 距离类型的属性编辑框
        /// </summary>
        private static IECInstance DistanceTypeEditor
        {
            // Same lazy pattern as IntegerTypeEditor, with DistanceTypeConverter as the converter.
            // Only CreateDistanceProperty uses it.
            get
            {
                if (null == s_distanceTypeEditor)
                {
                    s_distanceTypeEditor = ECPropertyPane.CreateExtendedType("DistanceTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_distanceTypeEditor, typeof(DistanceTypeConverter));
                    ECPropertyPane.SetExtendedTypeWinFormUIEditor(s_distanceTypeEditor, typeof(StandardUITypeEditor));
                    // 添加属性页面快捷键菜单
                    ECPropertyPane.SetExtendedTypePropertyValueUIHandler(s_distanceTypeEditor, new System.Drawing.Design.PropertyValueUIHandler(PropertyValueUIHandler));
                }

                return s_distanceTypeEditor;
            }
        }

        /// <summary>
        /// 角度类型的属性编辑框
        /// </summary>
        private static IECInstance AngleTypeEditor
        {
            // Lazy, shared extended type for single angles, converting through AngleTypeConverter.
            // It is a separate object from Angle3dTypeEditor and from the per-axis angle editors,
            // so changes here do not reach rotation properties.
            get
            {
                if (null == s_angleTypeEditor)
                {
                    s_angleTypeEditor = ECPropertyPane.CreateExtendedType("AngleTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_angleTypeEditor, typeof(AngleTypeConverter));
                    ECPropertyPane.SetExtendedTypeWinFormUIEditor(s_angleTypeEditor, typeof(StandardUITypeEditor));
                    // 添加属性页面快捷键菜单
                    ECPropertyPane.SetExtendedTypePropertyValueUIHandler(s_angleTypeEditor, new System.Drawing.Design.PropertyValueUIHandler(PropertyValueUIHandler));
                }

                return s_angleTypeEditor;
            }
        }

        /// <summary>
        /// 浮点类型的属性编辑框
        /// </summary>
        private static IECInstance DoubleTypeEditor
        {
            // Lazy, shared extended type for plain doubles. CreateDoubleProperty attaches it
            // through SetExtendedType with isArrayMember false.
            get
            {
                if (null == s_doubleTypeEditor)
                {
                    s_doubleTypeEditor = ECPropertyPane.CreateExtendedType("DoubleTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_doubleTypeEditor, typeof(DoubleTypeConverter));
                    ECPropertyPane.SetExtendedTypeWinFormUIEditor(s_doubleTypeEditor, typeof(StandardUITypeEditor));
                    // 添加属性页面快捷键菜单
                    ECPropertyPane.SetExtendedTypePropertyValueUIHandler(s_doubleTypeEditor, new System.Drawing.Design.PropertyValueUIHandler(PropertyValueUIHandler));
                }

                return s_doubleTypeEditor;
            }
        }

        /// <summary>
        /// 点类型的属性编辑框
        /// </summary>
        private static IECInstance Point3dTypeEditor
        {
            // Extended type for the whole point property. Unlike the scalar editors, it registers
            // only a converter and the value-UI handler, with no WinForms editor.
            // CreatePoint3dProperty puts it on the outer property, while the struct members get
            // the per-axis editors below.
            get
            {
                if (null == s_point3dTypeEditor)
                {
                    s_point3dTypeEditor = ECPropertyPane.CreateExtendedType("Point3dTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_point3dTypeEditor, typeof(Point3dTypeConverter));
                    // 添加属性页面快捷键菜单
                    ECPropertyPane.SetExtendedTypePropertyValueUIHandler(s_point3dTypeEditor, new System.Drawing.Design.PropertyValueUIHandler(PropertyValueUIHandler));
                }

                return s_point3dTypeEditor;
            }
        }
        /// <summary>
        /// Editor for the member at index 0 of a point. CreatePoint3dProperty puts it first in the
        /// array it hands to CreateDouble3dStruct.
        /// </summary>
        private static IECInstance PointXTypeEditor
        {
            get
            {
                if (null == s_pointXTypeEditor)
                {
                    s_pointXTypeEditor = ECPropertyPane.CreateExtendedType("PointXTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_pointXTypeEditor, typeof(PointXTypeConverter));
                    // 添加属性页面快捷键菜单
                    ECPropertyPane.SetExtendedTypePropertyValueUIHandler(s_pointXTypeEditor, new System.Drawing.Design.PropertyValueUIHandler(PropertyValueUIHandler));
                }

                return s_pointXTypeEditor;
            }
        }
        /// <summary>
        /// Editor for index 1 of the point array, the Y member.
        /// </summary>
        private static IECInstance PointYTypeEditor
        {
            get
            {
                if (null == s_pointYTypeEditor)
                {
                    s_pointYTypeEditor = ECPropertyPane.CreateExtendedType("PointYTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_pointYTypeEditor, typeof(PointYTypeConverter));
                    // 添加属性页面快捷键菜单
                    ECPropertyPane.SetExtendedTypePropertyValueUIHandler(s_pointYTypeEditor, new System.Drawing.Design.PropertyValueUIHandler(PropertyValueUIHandler));
                }

                return s_pointYTypeEditor;
            }
        }
        /// <summary>
        /// Editor for index 2 of the point array. CreateDouble3dStruct uses it only when the
        /// property data reports Has3DData; otherwise the struct has just X and Y.
        /// </summary>
        private static IECInstance PointZTypeEditor
        {
            get
            {
                if (null == s_pointZTypeEditor)
                {
                    s_pointZTypeEditor = ECPropertyPane.CreateExtendedType("PointZTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_pointZTypeEditor, typeof(PointZTypeConverter));
                    // 添加属性页面快捷键菜单
                    ECPropertyPane.SetExtendedTypePropertyValueUIHandler(s_pointZTypeEditor, new System.Drawing.Design.PropertyValueUIHandler(PropertyValueUIHandler));
                }

                return s_pointZTypeEditor;
            }
        }

        /// <summary>
        /// 向量类型的属性编辑框
        /// </summary>
        private static IECInstance Double3dTypeEditor
        {
            // Extended type for the outer vector property built by CreateDouble3dProperty. It
            // registers a converter and the value-UI handler, but no WinForms editor.
            get
            {
                if (null == s_double3dTypeEditor)
                {
                    s_double3dTypeEditor = ECPropertyPane.CreateExtendedType("Double3dTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_double3dTypeEditor, typeof(Double3dTypeConverter));
                    // 添加属性页面快捷键菜单
                    ECPropertyPane.SetExtendedTypePropertyValueUIHandler(s_double3dTypeEditor, new System.Drawing.Design.PropertyValueUIHandler(PropertyValueUIHandler));
                }

                return s_double3dTypeEditor;
            }
        }        
        /// <summary>
        /// Editor for the vector member at index 0, the X member.
        /// </summary>
        private static IECInstance DoubleXTypeEditor
        {
            get
            {
                if (null == s_doubleXTypeEditor)
                {
                    s_doubleXTypeEditor = ECPropertyPane.CreateExtendedType("DoubleXTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_doubleXTypeEditor, typeof(DoubleXTypeConverter));
                    // 添加属性页面快捷键菜单
                    ECPropertyPane.SetExtendedTypePropertyValueUIHandler(s_doubleXTypeEditor, new System.Drawing.Design.PropertyValueUIHandler(PropertyValueUIHandler));
                }

                return s_doubleXTypeEditor;
            }
        }
        /// <summary>
        /// Editor for the vector member at index 1, the Y member.
        /// </summary>
        private static IECInstance DoubleYTypeEditor
        {
            get
            {
                if (null == s_doubleYTypeEditor)
                {
                    s_doubleYTypeEditor = ECPropertyPane.CreateExtendedType("DoubleYTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_doubleYTypeEditor, typeof(DoubleYTypeConverter));
                    // 添加属性页面快捷键菜单
                    ECPropertyPane.SetExtendedTypePropertyValueUIHandler(s_doubleYTypeEditor, new System.Drawing.Design.PropertyValueUIHandler(PropertyValueUIHandler));
                }

                return s_doubleYTypeEditor;
            }
        }
        /// <summary>
        /// Editor for the vector member at index 2. It is only attached when the data has a third
        /// dimension.
        /// </summary>
        private static IECInstance DoubleZTypeEditor
        {
            get
            {
                if (null == s_doubleZTypeEditor)
                {
                    s_doubleZTypeEditor = ECPropertyPane.CreateExtendedType("DoubleZTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_doubleZTypeEditor, typeof(DoubleZTypeConverter));
                    // 添加属性页面快捷键菜单
                    ECPropertyPane.SetExtendedTypePropertyValueUIHandler(s_doubleZTypeEditor, new System.Drawing.Design.PropertyValueUIHandler(PropertyValueUIHandler));
                }

                return s_doubleZTypeEditor;
            }
        }

        /// <summary>
        /// Extended type for the outer rotation property built by CreateAngle3dProperty. It is
        /// separate from the scalar AngleTypeEditor.
        /// </summary>
        private static IECInstance Angle3dTypeEditor
        {
            get
            {
                if (null == s_angle3dTypeEditor)
                {
                    s_angle3dTypeEditor = ECPropertyPane.CreateExtendedType("Angle3dTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_angle3dTypeEditor, typeof(Angle3dTypeConverter));
                    // 添加属性页面快捷键菜单
                    ECPropertyPane.SetExtendedTypePropertyValueUIHandler(s_angle3dTypeEditor, new System.Drawing.Design.PropertyValueUIHandler(PropertyValueUIHandler));
                }

                return s_angle3dTypeEditor;
            }
        }        
        /// <summary>
        /// Editor for the rotation member at index 0, the X member.
        /// </summary>
        private static IECInstance AngleXTypeEditor
        {
            get
            {
                if (null == s_angleXTypeEditor)
                {
                    s_angleXTypeEditor = ECPropertyPane.CreateExtendedType("AngleXTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_angleXTypeEditor, typeof(AngleXTypeConverter));
                    // 添加属性页面快捷键菜单
                    ECPropertyPane.SetExtendedTypePropertyValueUIHandler(s_angleXTypeEditor, new System.Drawing.Design.PropertyValueUIHandler(PropertyValueUIHandler));
                }

                return s_angleXTypeEditor;
            }
        }
        /// <summary>
        /// Editor for the rotation member at index 1, the Y member.
        /// </summary>
        private static IECInstance AngleYTypeEditor
        {
            get
            {
                if (null == s_angleYTypeEditor)
                {
                    s_angleYTypeEditor = ECPropertyPane.CreateExtendedType("AngleYTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_angleYTypeEditor, typeof(AngleYTypeConverter));
                    // 添加属性页面快捷键菜单
                    ECPropertyPane.SetExtendedTypePropertyValueUIHandler(s_angleYTypeEditor, new System.Drawing.Design.PropertyValueUIHandler(PropertyValueUIHandler));
                }

                return s_angleYTypeEditor;
            }
        }
        /// <summary>
        /// Editor for the rotation member at index 2, used only when the data has three dimensions.
        /// </summary>
        private static IECInstance AngleZTypeEditor
        {
            get
            {
                if (null == s_angleZTypeEditor)
                {
                    s_angleZTypeEditor = ECPropertyPane.CreateExtendedType("AngleZTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_angleZTypeEditor, typeof(AngleZTypeConverter));
                    // 添加属性页面快捷键菜单
                    ECPropertyPane.SetExtendedTypePropertyValueUIHandler(s_angleZTypeEditor, new System.Drawing.Design.PropertyValueUIHandler(PropertyValueUIHandler));
                }

                return s_angleZTypeEditor;
            }
        }

        /// <summary>
        /// Only a WinForms editor, ECFilePickerEditor, is set here. PropertyValueUIHandler is
        /// therefore not registered through this type. CreateFilePickerProperty attaches it after
        /// SetFilePickerInfo, and only for editable properties.
        /// </summary>
        private static IECInstance FilePickerTypeEditor
        {
            get
            {
                if (null == s_filePickerTypeEditor)
                {
                    s_filePickerTypeEditor = ECPropertyPane.CreateExtendedType("FilePickerTypeEditor");
                    ECPropertyPane.SetExtendedTypeWinFormUIEditor(s_filePickerTypeEditor, typeof(ECFilePickerEditor));
                }
                return s_filePickerTypeEditor;
            }
        }

        /// <summary>
        /// Registers BaseCSConverter and a WinForms editor. Inside typeof the name resolves to a
        /// type, not to this property of the same name.
        /// </summary>
        private static IECInstance BaseCSTypeEditor
        {
            get
            {
                if (null == s_baseCSTypeEditor)
                {
                    s_baseCSTypeEditor = ECPropertyPane.CreateExtendedType("BaseCSTypeEditor");
                    ECPropertyPane.SetExtendedTypeTypeConverter(s_baseCSTypeEditor, typeof(BaseCSConverter));
                    ECPropertyPane.SetExtendedTypeWinFormUIEditor(s_baseCSTypeEditor, typeof(BaseCSTypeEditor));
                }
                return s_baseCSTypeEditor;
            }
        }

        /// <summary>
        /// 处理“表达式”菜单项被选中的事件
        /// </summary>
        /// <param name="context">
        /// 属性对象的上下文环境（没用）
        /// </param>
        /// <param name="propDescr">
        /// 属性描述，通过它可取得属性的“值”
        /// </param>
        /// <param name="invokedItem">
        /// 当前被选中的菜单项（没用）
        /// </param>
        private static void PropertyValueUIItemHandler(System.ComponentModel.ITypeDescriptorContext context,
                                                       System.ComponentModel.PropertyDescriptor propDescr,
                                                       System.Drawing.Design.PropertyValueUIItem invokedItem)
        {
            // Runs when the item added by PropertyValueUIHandler is clicked. It maps the
            // descriptor back to its EC property value; a descriptor with no value ends the call
            // here.
            IECPropertyValue propValue = ECMultiInstancePropertyAdapter.GetPropertyValueFromPropertyDescriptor(propDescr);   // 取出属性
            if (null != propValue)
            {
                IPropertyData pData = PropertyUtil.GetPropertyData(propValue);// 取出界面层信息
                // The item is added for every expression property, locked or not, but the editor
                // opens only when the property is not locked. A click on a locked property does
                // nothing.
                if (null != pData && pData.IsExpression && !pData.IsLocked)
                {
                    // 取得可用于指定属性name的编辑窗口
                    EditMethod editor = EditorFactory.GetMethod(propValue);
                    // EditorFactory may find no edit method for the property, and then the click
                    // is ignored.
                    if (null != editor)
                    {
                        editor.Execute();
                    }
                }
            }
        }

        /// <summary>
        /// 用于动态添加属性界面右边的“快捷键”菜单
        /// </summary>
        /// <param name="context">
        /// 属性对象的上下文环境（没用）
        /// </param>
        /// <param name="propDescr">
        /// 属性描述，通过它可取得属性的“值”
        /// </param>
        /// <param name="valueUIItemList">
        /// 用于保存菜单的列表
        /// </param>
        /// 此函数会在每次点击属性的时候都会被调用
        private static void PropertyValueUIHandler(System.ComponentModel.ITypeDescriptorContext context,
                                                   System.ComponentModel.PropertyDescriptor propDescr,
                                                   ArrayList valueUIItemList)
        {
            // Each call appends to the list the pane passes in. Only properties whose attached
            // data is an expression gain an item, so other properties show nothing extra.
            IECPropertyValue propValue = ECMultiInstancePropertyAdapter.GetPropertyValueFromPropertyDescriptor(propDescr); // 取出属性
            if (null != propValue)
            {
                IPropertyData pData = GetPropertyData(propValue);   // 取出界面层信息

                // 确认是否为“表达式”属性
                if (null != pData && pData.IsExpression)
                {
                    // 表达式属性菜单上显示表达式计算值
                    string strName = pData.Expression + " = " + pData.ValueString;

                    // 添加菜单
                    System.Drawing.Design.PropertyValueUIItem valueUIItem = new System.Drawing.Design.PropertyValueUIItem(
                        APModelingInfoApp.Instance.ImageList.Images["APM"],
                        PropertyValueUIItemHandler,
                        strName);
                    
                    // Example: with Expression "a + b" and ValueString "5", the item text is "a +
                    // b = 5". The item's image comes from the app image list, and its click is
                    // routed to PropertyValueUIItemHandler.
                    valueUIItemList.Add(valueUIItem);
                }
            }
        }

		// 设置属性的扩展类型
		private static void SetExtendedType(IECProperty prop, IECInstance extendedType, bool isArrayMember)
		{
            // isArrayMember chooses SetMemberExtendedType over SetExtendedType. Every call in this
            // class passes false, so the plain pane call is the one that runs.
            if (isArrayMember)
            {
                ECPropertyPane.SetMemberExtendedType(prop, extendedType);
            }
            else
            {
                ECPropertyPane.SetExtendedType(prop, extendedType);
            }
		}

        // 创建向量Struct
        private static LightweightClass CreateDouble3dStruct(LightweightDoubleExType propType,
                                                             IPropertyData propData,
                                                             int sortPriority,
                                                             IECInstance category,
                                                             bool isReadOnly,
                                                             IECInstance[] extendedTypes,
                                                             string className)
        {
            // One extended type is needed per component. A null type, null data, a null array or
            // fewer than three entries yields null instead of a struct.
            if (null == propType || null == propData || null == extendedTypes || extendedTypes.Length < 3)
            {
                return null;
            }

            string structName = null;
            // An empty or null className falls back to Double3d. The three public callers pass
            // Point3d, Double3d or Angle3d.
            if (string.IsNullOrEmpty(className))
            {
                structName = "Double3d";
            }
            else
            {
                structName = className;
            }

            LightweightClass vector = new LightweightClass(structName, true);

            // 每个分量对应一个界面层属性, 需要记住该属性的 [x|y|z] 分量
            string[] accessStrs = 
            {
                Double3d.XAccessString,
                Double3d.YAccessString,
                Double3d.ZAccessString
            };

            // Has3DData sets the member count. True gives X, Y and Z; false gives only X and Y,
            // leaving the third extended type unused.
            int count = (propData.Has3DData ? 3 : 2);
            for (int i = 0; i < count; ++i)
            {
                // Each member gets its own clone, so setting IndexOf3d does not change the outer
                // property's data or the other members' data. A clone that is not an IPropertyData
                // abandons the whole struct with null.
                IPropertyData pdClone = propData.Clone() as IPropertyData;
                if (null == pdClone)
                {
                    return null;
                }
                // Example: for i = 1 the clone gets IndexOf3d 1, the member is named by
                // Double3d.YAccessString and it receives extendedTypes[1].
                pdClone.IndexOf3d = i;

                string accessStr = accessStrs[i];
                // The access string serves as both name and label. Every member inherits the
                // caller's priority, category and read-only flag.
                LightweightProperty vectorProp = CreateProperty(accessStr, accessStr, propType, pdClone, sortPriority, category, isReadOnly);

                SetExtendedType(vectorProp, extendedTypes[i], false);

                vector.Add(vectorProp);
            }

            return vector;
        }
		#endregion

		#region // Utility (Public)

        /// <summary>
        /// 按名称取出属性填充器
        /// </summary>
        /// <param name="name">
        /// 属性填充器名称
        /// </param>
        /// <returns>
        /// 成功返回对应的属性填充器，失败返回null
        /// </returns>
        public static IElementPropertyEnabler GetElementEnabler(string name)
        {
            // Both the enabler list and a non-empty name must be present; otherwise null is
            // returned without searching.
            if (null != Properties.PropertyManager.Instance.ElementPropertyEnablers && !string.IsNullOrEmpty(name))
            {
                foreach (IPropertyEnabler enabler in Properties.PropertyManager.Instance.ElementPropertyEnablers)
                {
                    // Names are compared exactly and case-sensitively, and the first enabler with
                    // the name decides the result. If that enabler is not an
                    // IElementPropertyEnabler, the method returns null even when a later entry
                    // would match.
                    if (null != enabler && name.Equals(enabler.Name))
                    {
                        return enabler as IElementPropertyEnabler;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 从“IECPropertyValue”安全地取出存储在其中的层信息
        /// </summary>
        /// <param name="propValue">
        /// 包含对应信息的IECPropertyValue
        /// </param>
        /// <returns>
        /// 成功返回非null值，失败返回null
        /// </returns>
        public static IPropertyData GetPropertyData(IECPropertyValue propValue)
        {
            // A null value yields null, so callers can pass the result straight to a null check.
            if (null == propValue)
            {
                return null;
            }

            // Only a LightweightProperty carries attached data. Any other property type, or data
            // that is not an IPropertyData, gives null.
            LightweightProperty lightProp = propValue.Property as LightweightProperty;
            return (null != lightProp ? lightProp.PropertyData as IPropertyData : null);
		}

        // the model of the element behind the property, else the active model when asked
        public static Bentley.Internal.MicroStation.ModelReference GetModelRefFrom(IECPropertyValue propValue, bool useActive)
        {
            // Uses the element held in the property data only when it exists and reports IsValid.
            // A missing or invalid element falls back to the active model when useActive is true,
            // and to null otherwise.
            IPropertyData propData = GetPropertyData(propValue);
            if (null != propData && null != propData.Element && propData.Element.IsValid)
            {
                return propData.Element.ModelRef;
            }
            return useActive ? Bentley.Internal.MicroStation.ModelReference.Active : null;
        }

		// 创建属性
        public static LightweightProperty CreateProperty(
            string propName,
            string displayName,
            IECLightweightType propType,
            object propData,
            int sortPriority,
            IECInstance category,
            bool isReadOnly)
        {
            // A name that fails EC name validation produces null, and nothing else is set. The
            // typed creators only test for an empty name, so an invalid name is caught here.
            if (!ECNameValidation.IsValid(propName))
            {
                return null;
            }

            // The data object passed here is what GetPropertyData later reads back from
            // PropertyData as IPropertyData.
            LightweightProperty lightProp = new LightweightProperty(propName, propType, propData);
            // An empty or null displayName leaves whatever label the constructor gave the
            // property.
            if (!string.IsNullOrEmpty(displayName))
            {
                lightProp.DisplayLabel = displayName;
            }
            
            lightProp.IsReadOnly = isReadOnly;

            // 设置优先级
            ECPropertyPane.SetPriority(lightProp, sortPriority);

            // 设置类别
            ECPropertyPane.SetCategory(lightProp, category);

            return lightProp;
        }

        // 创建点类型
        public static LightweightProperty CreatePoint3dProperty(string propName,
                                                                string displayName,
                                                                LightweightDoubleExType propType,
                                                                IPropertyData propData,
                                                                int sortPriority,
                                                                IECInstance category,                                                                                       
                                                                bool isReadOnly)
        {
            // propName must be non-empty and both type and data present; if any is missing, null
            // is returned before any editor is created.
            if (string.IsNullOrEmpty(propName) || null == propType || null == propData)
            {
                return null;
            }

            // The slot order fixes which component each editor serves: 0 to X, 1 to Y and 2 to Z,
            // matching the access string order in CreateDouble3dStruct.
            IECInstance[] extendedTypes = new IECInstance[3];
            extendedTypes[0] = PointXTypeEditor;
            extendedTypes[1] = PointYTypeEditor;
            extendedTypes[2] = PointZTypeEditor;

            LightweightClass point3dStruct = CreateDouble3dStruct(propType, propData, sortPriority, category, isReadOnly, extendedTypes, "Point3d");
            // The struct class becomes the type of the outer property. That property keeps the
            // original propData, from which the members' clones were made.
            LightweightProperty point3dProp = CreateProperty(propName, displayName, point3dStruct, propData, sortPriority, category, isReadOnly);

            // EC值类型扩展
            IECInstance point3dEditor = Point3dTypeEditor;
            // The outer property gets the struct-level editor by a direct pane call, not through
            // the private SetExtendedType helper.
            ECPropertyPane.SetExtendedType(point3dProp, point3dEditor);

            return point3dProp;
        }


        // 创建向量
        public static LightweightProperty CreateDouble3dProperty(string propName,
                                                                 string displayName,
                                                                 LightweightDoubleExType propType,
                                                                 IPropertyData propData,
                                                                 int sortPriority,
                                                                 IECInstance category,
                                                                 bool isReadOnly)
        {
            // Same input checks as CreatePoint3dProperty; any missing input returns null.
            if (string.IsNullOrEmpty(propName) || null == propType || null == propData)
            {
                return null;
            }

            // 每个分量对应一个EC值类型扩展UI编辑器
            IECInstance[] extendedTypes = new IECInstance[3];
            // Slots 0, 1 and 2 line up with the X, Y and Z access strings used to name the struct
            // members.
            extendedTypes[0] = DoubleXTypeEditor;
            extendedTypes[1] = DoubleYTypeEditor;
            extendedTypes[2] = DoubleZTypeEditor;

            // The vector and point creators differ only in their editors and in the struct name
            // passed here.
            LightweightClass vectorStruct = CreateDouble3dStruct(propType, propData, sortPriority, category, isReadOnly, extendedTypes, "Double3d");
            LightweightProperty vectorProp = CreateProperty(propName, displayName, vectorStruct, propData, sortPriority, category, isReadOnly);

            // EC值类型扩展
            IECInstance vectorEditor = Double3dTypeEditor;
            // The outer vector property gets the struct-level editor, while its members carry the
            // per-axis ones set inside CreateDouble3dStruct.
            ECPropertyPane.SetExtendedType(vectorProp, vectorEditor);

            return vectorProp;
        }

        // 创建角类型
        public static LightweightProperty CreateAngle3dProperty(string propName,
                                                                string displayName,
                                                                LightweightDoubleExType propType,
                                                                IPropertyData propData,
                                                                int sortPriority,
                                                                IECInstance category,
                                                                bool isReadOnly)
        {
            // Same input checks as the other struct creators.
            if (string.IsNullOrEmpty(propName) || null == propType || null == propData)
            {
                return null;
            }

            // 每个分量对应一个EC值类型扩展UI编辑器
            IECInstance[] extendedTypes = new IECInstance[3];
            // Per-axis rotation editors in X, Y, Z slot order.
            extendedTypes[0] = AngleXTypeEditor;
            extendedTypes[1] = AngleYTypeEditor;
            extendedTypes[2] = AngleZTypeEditor;

            // The rotation struct is named Angle3d, and its members use the same access strings as
            // points and vectors.
            LightweightClass angleStruct = CreateDouble3dStruct(propType, propData, sortPriority, category, isReadOnly, extendedTypes, "Angle3d");
            LightweightProperty angleProp = CreateProperty(propName, displayName, angleStruct, propData, sortPriority, category, isReadOnly);

            // EC值类型扩展
            IECInstance angleEditor = Angle3dTypeEditor;
            // The outer rotation property gets Angle3dTypeEditor, which differs from the scalar
            // AngleTypeEditor.
            ECPropertyPane.SetExtendedType(angleProp, angleEditor);

            return angleProp;
        }

        // 创建 浮点 界面属性
        public static LightweightProperty CreateDoubleProperty(string propName,
                                                               string displayName,
                                                               LightweightDoubleExType propType,
                                                               object propData,
                                                               int sortPriority,
                                                               IECInstance category,
                                                               bool isReadOnly,
                                                               IDataOption propOption)
		{
            // Unlike the struct creators, propData is any object here and is passed on unchanged.
            if (string.IsNullOrEmpty(propName) || null == propType || null == propData)
            {
                return null;
            }

            // 先创建属性名称及其对应的内容
            LightweightProperty propInstance = CreateProperty(propName, displayName, propType, propData, sortPriority, category, isReadOnly);

            // 2013.7.5, 01 最大最小约束
            if (null != propOption)
            {
                // MinValue and MaxValue are copied whenever an option is given, whatever they
                // hold. Standard values are applied only when the option has them.
                propInstance.MinimumValue = propOption.MinValue;
                propInstance.MaximumValue = propOption.MaxValue;

                // 2013.7.6, 02 可选项列表
                if (null != propOption.StandardValues)
                {
                    StandardUITypeEditor.SetStandardValues(propInstance, propOption);
                }
            }

            // EC值类型扩展
            IECInstance doubleEditor = DoubleTypeEditor;           

			// Goes through SetExtendedType with isArrayMember false, which ends in the same pane
			// call that the other creators make directly.
			SetExtendedType(propInstance, doubleEditor, false);

			return propInstance;
		}

        // 创建 距离 界面属性
        public static LightweightProperty CreateDistanceProperty(string propName,
                                                                 string displayName,
                                                                 LightweightDoubleExType propType,
                                                                 object propData,
                                                                 int sortPriority,
                                                                 IECInstance category,
                                                                 bool isReadOnly,
                                                                 IDataOption propOption)
        {
            // Same input checks as CreateDoubleProperty; a missing name, type or data returns
            // null.
            if (string.IsNullOrEmpty(propName) || null == propType || null == propData)
            {
                return null;
            }

            // 先创建属性名称及其对应的内容
            LightweightProperty propInstance = CreateProperty(propName, displayName, propType, propData, sortPriority, category, isReadOnly);

            // 2013.7.5, 01 最大最小约束
            if (null != propOption)
            {
                // Min and max are copied from the option whenever one is supplied; standard values
                // only when present.
                propInstance.MinimumValue = propOption.MinValue;
                propInstance.MaximumValue = propOption.MaxValue;

                // 2013.7.6, 02 可选项列表
                if (null != propOption.StandardValues)
                {
                    StandardUITypeEditor.SetStandardValues(propInstance, propOption);
                }
            }            

            // EC值类型扩展
            IECInstance distanceEditor = DistanceTypeEditor;
            // Every distance property shares the one DistanceTypeEditor instance.
            ECPropertyPane.SetExtendedType(propInstance, distanceEditor);

            return propInstance;
        }

        // 创建 角度 界面属性
        public static LightweightProperty CreateAngleProperty(string propName,
                                                              string displayName,
                                                              LightweightDoubleExType propType,
                                                              object propData,
                                                              int sortPriority,
                                                              IECInstance category,
                                                              bool isReadOnly,
                                                              IDataOption propOption)
        {
            // Same input checks as the other scalar creators.
            if (string.IsNullOrEmpty(propName) || null == propType || null == propData)
            {
                return null;
            }

            // 先创建属性名称及其对应的内容
            LightweightProperty propInstance = CreateProperty(propName, displayName, propType, propData, sortPriority, category, isReadOnly);

            // 2013.7.5, 01 最大最小约束
            if (null != propOption)
            {
                // Min and max are copied from the option whenever one is supplied; standard values
                // only when present.
                propInstance.MinimumValue = propOption.MinValue;
                propInstance.MaximumValue = propOption.MaxValue;

                // 2013.7.6, 02 可选项列表
                if (null != propOption.StandardValues)
                {
                    StandardUITypeEditor.SetStandardValues(propInstance, propOption);
                }
            }

            // EC值类型扩展
            IECInstance angleEditor = AngleTypeEditor;
            // Uses the scalar AngleTypeEditor, not any of the per-axis rotation editors.
            ECPropertyPane.SetExtendedType(propInstance, angleEditor);

            return propInstance;
        }

        // 创建布尔类型的界面层属性
        public static LightweightProperty CreateBooleanProperty(string propName,
                                                                string displayName,
                                                                LightweightBooleanType propType,
                                                                object propData,
                                                                int sortPriority,
                                                                IECInstance category,
                                                                bool isReadOnly)
        {
            // Takes no option, so boolean properties get no min, max or standard values.
            if (string.IsNullOrEmpty(propName) || null == propType || null == propData)
            {
                return null;
            }

            // 先创建属性名称及其对应的内容
            LightweightProperty propInstance = CreateProperty(propName, displayName, propType, propData, sortPriority, category, isReadOnly);

            // Marks the property for boolean use in expressions. It attaches no extended type, so
            // boolean properties get no expression menu item through this class.
            ECPropertyPane.SetUseBooleanInExpressions(propInstance);
            // The true and false labels are read from the app's localized strings each time a
            // boolean property is created.
            ECPropertyPane.SetBooleanDisplayStrings(propInstance, APModelingInfoApp.Instance.GetLocalizedString("TXT_BOOL_True"), APModelingInfoApp.Instance.GetLocalizedString("TXT_BOOL_False"));

            return propInstance;
        }

        // 创建路径选择类型
        public static LightweightProperty CreateFilePickerProperty(string propName,
                                                                   string displayName,
                                                                   LightweightStringType propType,
                                                                   object propData,
                                                                   int sortPriority,
                                                                   IECInstance category,
                                                                   bool isReadOnly,
                                                                   string defaultPath,
                                                                   string fileFilters)
        {
            // Same input checks as the other creators; a missing name, type or data returns null.
            if (string.IsNullOrEmpty(propName) || null == propType || null == propData)
            {
                return null;
            }

            // 先创建属性名称及其对应的内容
            LightweightProperty propInstance = CreateProperty(propName, displayName, propType, propData, sortPriority, category, isReadOnly);
            // A read-only path property returns here without the picker info and without
            // FilePickerTypeEditor.
            if (isReadOnly)
            {
                // 只读的话就不用设置了
                return propInstance;
            }

            string[] Filters = null;
            // -1 means no filter is selected. It stays -1 when neither the filter string nor the
            // default path yields a filter.
            int FilterIndex = -1;
            string InitialDir = string.Empty;

            // 设置路径选择ECPropertyPaneExtendedType
            if (!string.IsNullOrEmpty(fileFilters))
            {
                char[] spliter = { '|' };
                string[] filterArray = fileFilters.Split(spliter);  // 保存了过滤器标记和对应的显示文本成对的信息
                // The filter string holds label and pattern pairs. Example: "Text|*.txt|All|*.*"
                // splits into 4 pieces, so count is 2. An odd piece count drops the last unpaired
                // piece.
                int count = filterArray.Length / 2;
                Filters = new string[count];

                for (int i = 0; i < count; ++i)
                {
                    // 过滤器显示格式形如 *.*|*.*
                    Filters[i] = filterArray[2 * i] + "|" + filterArray[2 * i + 1];
                }
                // Example: the result is Filters ["Text|*.txt", "All|*.*"] with the first one
                // selected.
                FilterIndex = 0;    // 默认选择文件过滤器中的第1个
            }

            // 根据文件过滤器生成文件选择启始定位文件夹
            if (!string.IsNullOrEmpty(defaultPath))
            {
                string defaultFilter = string.Empty;
                // Example: for C:\Work\part.txt, GetExtension gives ".txt" and Substring(1) strips
                // the dot to leave "txt". A path with no extension leaves an empty string.
                string defaultExt = System.IO.Path.GetExtension(defaultPath);
                if (!string.IsNullOrEmpty(defaultExt))
                {
                    defaultExt = defaultExt.Substring(1);
                }
                // For the same example, the starting folder becomes C:\Work.
                InitialDir = Path.GetDirectoryName(defaultPath);    // 设置默认显示路径

                // 当没有文件过滤器，而保存有默认路径时，可以根据默认路径的扩展名生成新的文件展示类型
                if (null == Filters && !string.IsNullOrEmpty(defaultExt))
                {
                    // Only reached when fileFilters produced no list. The localized template is
                    // formatted with the bare extension, such as txt, and becomes the sole filter
                    // at index 0.
                    defaultFilter = string.Format(APModelingInfoApp.Instance.GetLocalizedString("TEMPLATE_Filter"), defaultExt);
                    // An empty formatted result leaves Filters null and FilterIndex at -1.
                    if (!string.IsNullOrEmpty(defaultFilter))
                    {
                        Filters = new string[] { defaultFilter };
                        FilterIndex = 0;
                    }
                }
            }

            // 当Filters为null时，底层会保持属性原样，不做任何特殊处理
            ECPropertyPane.SetFilePickerInfo(propInstance, null, Filters, FilterIndex, InitialDir);

            // The file editor is attached after SetFilePickerInfo, and only on editable
            // properties.
            IECInstance fileEditor = FilePickerTypeEditor;
            ECPropertyPane.SetExtendedType(propInstance, fileEditor);

            return propInstance;
        }

        // 创建整型类型的属性对象
        public static LightweightProperty CreateIntProperty(string propName,
                                                            string displayName,
                                                            LightweightInt32ExType propType,
                                                            object propData,
                                                            int sortPriority,
                                                            IECInstance category,
                                                            bool isReadOnly,
                                                            IDataOption propOption)
        {
            // Same input checks as the scalar double creators.
            if (string.IsNullOrEmpty(propName) || null == propType || null == propData)
            {
                return null;
            }

            // 先创建属性名称及其对应的内容
            LightweightProperty propInstance = CreateProperty(propName, displayName, propType, propData, sortPriority, category, isReadOnly);

            // 2013.7.5, 02 可选项列表及最大最小约束
            if (null != propOption)
            {
                // Min and max are copied whenever an option is given; standard values only when it
                // has them.
                propInstance.MinimumValue = propOption.MinValue;
                propInstance.MaximumValue = propOption.MaxValue;
                
                if (null != propOption.StandardValues)
                {
                    StandardUITypeEditor.SetStandardValues(propInstance, propOption);
                }
            }

            // EC值类型扩展
            IECInstance integerEditor = IntegerTypeEditor;
            // Every integer property shares the one IntegerTypeEditor instance built on first use.
            ECPropertyPane.SetExtendedType(propInstance, integerEditor);

            return propInstance;
        }

        /// <summary>
        /// Creates a base-CS property: it takes no option and carries only the shared
        /// BaseCSTypeEditor extended type.
        /// </summary>
        public static LightweightProperty CreateBaseCSProperty(string propName,
                                                               string displayName,
                                                               LightweightBaseCSType propType,
                                                               object propData,
                                                               int sortPriority,
                                                               IECInstance category,
                                                               bool isReadOnly)
        {
            // A missing name, type or data returns null before the property is built.
            if (string.IsNullOrEmpty(propName) || null == propType || null == propData)
            {
                return null;
            }

            // 先创建属性名称及其对应的内容
            LightweightProperty propInstance = CreateProperty(propName, displayName, propType, propData, sortPriority, category, isReadOnly);

            // EC值类型扩展
            IECInstance targetEditor = BaseCSTypeEditor;
            // Every base-CS property shares the one cached extended type built on first use.
            ECPropertyPane.SetExtendedType(propInstance, targetEditor);

            return propInstance;
        }
        #endregion
	}
}
