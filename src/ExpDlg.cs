/*
 * Runs a fixed-size dialog that edits a property value as text: either one expression or three
 * comma-separated components (X, Y, Z) kept in sync with it. The constructor reads the property's
 * data, lists the element's local variables and the global ones, opens the dialog at the mouse
 * cursor clamped to the screen, and restores the expanded state from user preferences.
 * Double-clicking a variable appends its name to the last focused box. OK closes only when every
 * box either parses as a number of the target type or evaluates as an expression against the
 * element. The dialog owns an unmanaged MSVariant. A caller assigns MSVar before InitializeText
 * for the boxes to show that value, and Dispose frees the variant and saves the expanded state.
 */
namespace Bentley.APModeling.Info{
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Bentley.APModeling.Controls;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

using Bentley.MicroStation.WinForms;

using Bentley.MicroStation.PropertyManager;

using System.Drawing;

using Bentley.Ustn.Relationship;

using System.Diagnostics;




//----------------------------------------------------------------------+
//
//	class  ExpDlg
//
//----------------------------------------------------------------------+




internal partial class ExpDlg : Adapter
{
	private System.Windows.Forms.Button m_buttonExpand;
	private System.Windows.Forms.Button m_buttonCancel;
	private System.Windows.Forms.Button m_buttonOK;
	private System.Windows.Forms.CheckBox m_cbRespective;
	private System.Windows.Forms.Label m_label1;
	private System.Windows.Forms.Label m_label2;
	private System.Windows.Forms.Label m_label3;
	private System.Windows.Forms.Label m_labelAppend;
	private System.Windows.Forms.TextBox m_tbExpression;
	private System.Windows.Forms.TextBox m_tbX;
	private System.Windows.Forms.TextBox m_tbY;
	private System.Windows.Forms.TextBox m_tbZ;
	private System.Windows.Forms.ComboBox m_combAppend;
	private System.Windows.Forms.ListView m_lvVariables;
	private System.Windows.Forms.ColumnHeader m_chName;
	private System.Windows.Forms.ColumnHeader m_chType;
	private System.Windows.Forms.ColumnHeader m_chValue;
	private System.Windows.Forms.ToolTip m_toolTipErr;

	/// <summary>
	/// True shows the X/Y/Z boxes and the respective check box. Both constructors set it to true,
	/// and the IsVectorEditor setter lays the dialog out again.
	/// </summary>
	private bool m_isVectorEditor;	






	/// <summary>
	/// Unmanaged variant owned by the dialog. It is created in the constructors, replaced by a
	/// fresh copy in the MSVar setter, read by InitializeText and freed in DisposeVariant.
	/// </summary>
	unsafe MSVariant* m_var;







	/// <summary>
	/// Whether the variable list and the operator combo are shown. Change it through HasExpanded so
	/// the layout follows.
	/// </summary>
	private bool m_hasExpanded;


	/// <summary>
	/// Target of AppendVariables, set by the Enter handlers of the four boxes. While it is still
	/// null, double-clicking a variable does nothing.
	/// </summary>
	private TextBox m_lastFocusTextBox;


	/// <summary>
	/// Type the single expression box is checked against. The X/Y/Z boxes are always checked as
	/// Double. It starts as BVT_Empty.
	/// </summary>
	private MSVariant.VARTYPE m_converterType;


	/// <summary>
	/// Gives GetVariables the element node and VerifyTextBox the element. It stays null with the
	/// parameterless constructor.
	/// </summary>
	private IPropertyData m_propData;


	private Bentley.ECObjects.Instance.IECPropertyValue m_propValue;


	/// <summary>
	/// Formats non-string vector components in InitializeText, together with m_propValue.
	/// </summary>
	private Bentley.ECObjects.UI.ECCustomFormatTypeConverter m_converter;


    public unsafe ExpDlg(Bentley.ECObjects.Instance.IECPropertyValue propValue, Bentley.ECObjects.UI.ECCustomFormatTypeConverter converter)
    {
        try
        {
            this.InitializeComponent();

            this.m_isVectorEditor = true;
            this.m_var = MSVariant.Create();
            // m_propData is assigned before InitializeVariables, because GetVariables reads it to
            // find the element's local variables.
            IPropertyData propData = PropertyUtil.GetPropertyData(propValue);
            this.m_propData = propData;
            this.InitializeVariables();
            this.m_propValue = propValue;
            this.m_converter = converter;
            this.m_lastFocusTextBox = null;
            this.m_converterType = MSVariant.VARTYPE.BVT_Empty;

            // Appends the property name to the localized title.
            this.Text += " - " + propData.Name;

            // VerifyLocation measures against the collapsed designer size here. If the saved
            // preference expands the dialog, the HasExpanded setter below clamps the location
            // again for the larger size.
            System.Drawing.Point mousePt = new System.Drawing.Point();
            Win32.GetCursorPos(ref mousePt);
            this.VerifyLocation (ref mousePt);

            this.Location = mousePt;
            // This setter runs LayoutDialog, so the initial layout follows the saved preference.
            this.HasExpanded = APModelingInfoApp.Instance.UserPref.expression.hasExpandDialog;
        }
        catch
        {
            // The form is disposed through the base class before the exception continues to the
            // caller.
            base.Dispose(true);
            throw;
        }
    }





   

    /// <summary>
    /// Without a property, only global variables are listed and expressions are evaluated with no
    /// element.
    /// </summary>
    public unsafe ExpDlg()
    {
		try
		{
			this.InitializeComponent();
			this.InitializeVariables();

            this.m_isVectorEditor = true;
            this.m_var = MSVariant.Create();
            this.m_propData = null;
            this.m_propValue = null;
            this.m_converter = null;
            this.m_lastFocusTextBox = null;
            this.m_converterType = MSVariant.VARTYPE.BVT_Empty;

			System.Drawing.Point mousePt = new System.Drawing.Point();
			Win32.GetCursorPos (ref mousePt);
			this.VerifyLocation (ref mousePt);


		    this.Location = mousePt;			
            this.HasExpanded = APModelingInfoApp.Instance.UserPref.expression.hasExpandDialog;
        }
		catch
		{
			base.Dispose (true);
			throw;
		}
    }

    






    /// <summary>
    /// Nulling the pointer after freeing makes a second call skip the free. The expanded state is
    /// written back to user preferences, so the next dialog opens the same way.
    /// </summary>
    private unsafe void DisposeVariant()
    {
        MSVariant* var = this.m_var;
        if (null != var)
        {
            MSVariant.Free(var);
            this.m_var = null;
        }

        APModelingInfoApp.Instance.UserPref.expression.hasExpandDialog = this.HasExpanded;      

    }





    


    private void OnbuttonExpandClick(object sender, EventArgs e)
    {
        // The HasExpanded setter relays out the dialog and flips the button between '>' and '<'.
        this.HasExpanded = !this.HasExpanded;                
    }

    private void OnbuttonCancelClick(object sender, EventArgs e)
    {
		this.DialogResult = DialogResult.Cancel;
    }

    private void OnbuttonOKClick(object sender, EventArgs e)
    {
		// On failure VerifyExpression has already shown the error tooltip, and the dialog stays
		// open.
		if (this.VerifyExpression())
		{
			this.DialogResult = DialogResult.OK;
		}
    }

    /// <summary>
    /// Checked means the components are edited. The single box is disabled and only the X/Y/Z
    /// TextChanged handlers are hooked, so the enabled side drives the other and the two never
    /// update each other in a loop. The designer state (Checked true, only X/Y/Z hooked) matches
    /// this. Each flip adds and removes one subscription per handler.
    /// </summary>
    private void OncbRespectiveChanged(object sender, EventArgs e)
    {
		if (this.m_cbRespective.Checked)
		{
			this.m_tbExpression.Enabled = false;
			this.m_tbX.Enabled = true;
			this.m_tbY.Enabled = true;
			this.m_tbZ.Enabled = true;
			this.m_tbExpression.TextChanged -= new EventHandler (this.OntbExpressionChanged);
			this.m_tbX.TextChanged += new EventHandler (this.OntbXTextChanged);
			this.m_tbY.TextChanged += new EventHandler (this.OntbYTextChanged);
			this.m_tbZ.TextChanged += new EventHandler (this.OntbZTextChanged);
		}
		else
		{
			this.m_tbExpression.Enabled = true;
			this.m_tbX.Enabled = false;
			this.m_tbY.Enabled = false;
			this.m_tbZ.Enabled = false;
			this.m_tbExpression.TextChanged += new EventHandler (this.OntbExpressionChanged);
			this.m_tbX.TextChanged -= new EventHandler (this.OntbXTextChanged);
			this.m_tbY.TextChanged -= new EventHandler (this.OntbYTextChanged);
			this.m_tbZ.TextChanged -= new EventHandler (this.OntbZTextChanged);
		}
	}

    private void OntbExpressionChanged(object sender, EventArgs e)
    {
		// Only exactly three parts update the components. For example "1, 2" or "1, f(2,3), 4"
		// (four parts) leave X/Y/Z unchanged.
		string[] strArr = this.m_tbExpression.Text.Split(new char[]{','});
		if (3 == strArr.Length)
		{
			this.m_tbX.Text = strArr[0].Trim();
			this.m_tbY.Text = strArr[1].Trim();
			this.m_tbZ.Text = strArr[2].Trim();
		}
	}

    private void OntbXTextChanged(object sender, EventArgs e)
    {
		// Joins with ", ", so X "1", Y "" and Z "3" give "1, , 3". The expression box's handler is
		// unhooked in this mode, so setting its text does not split back.
		this.m_tbExpression.Text = this.m_tbX.Text + ", " + this.m_tbY.Text + ", " + this.m_tbZ.Text;
	}

    private void OntbYTextChanged(object sender, EventArgs e)
    {
		this.m_tbExpression.Text = this.m_tbX.Text + ", " + this.m_tbY.Text + ", " + this.m_tbZ.Text;
	}

    private void OntbZTextChanged(object sender, EventArgs e)
    {
		this.m_tbExpression.Text = this.m_tbX.Text + ", " + this.m_tbY.Text + ", " + this.m_tbZ.Text;
	}

    /// <summary>
    /// The Enter handlers remember which box a double-clicked variable should go into.
    /// </summary>
    private void OntbExpressionEnter(object sender, EventArgs e)
    {
        this.m_lastFocusTextBox = this.m_tbExpression;
    }

    private void OnlvVariablesDoubleClick(object sender, EventArgs e)
    {
		ListView.SelectedListViewItemCollection selectedItem = this.m_lvVariables.SelectedItems;
		// MultiSelect is false, so at most one row is selected. Its Text is the name column.
		if (0 < selectedItem.Count)
		{
			ListViewItem selectedItem2;
			selectedItem2 = selectedItem[0];
			this.AppendVariables(selectedItem2.Text);
		}
    }

    private void OntbXEnter(object sender, EventArgs e)
    {
        this.m_lastFocusTextBox = this.m_tbX;
    }

    private void OntbYEnter(object sender, EventArgs e)
    {
        this.m_lastFocusTextBox = this.m_tbY;
    }

    private void OntbZEnter(object sender, EventArgs e)
    {
        this.m_lastFocusTextBox = this.m_tbZ;
    }

    /// <summary>
    /// Designer layout for the collapsed vector editor. The respective box starts checked before
    /// its handler is attached, so no CheckedChanged runs here. Only the X/Y/Z TextChanged handlers
    /// start hooked, and the expression box starts disabled.
    /// </summary>
    private void InitializeComponent()
    {
		this.m_tbExpression = new System.Windows.Forms.TextBox();
		this.m_cbRespective = new System.Windows.Forms.CheckBox();
        this.m_label1 = new System.Windows.Forms.Label();
        this.m_label2 = new System.Windows.Forms.Label();
        this.m_label3 = new System.Windows.Forms.Label();
        this.m_labelAppend = new System.Windows.Forms.Label();
		this.m_tbX = new System.Windows.Forms.TextBox();
        this.m_tbY = new System.Windows.Forms.TextBox();
        this.m_tbZ = new System.Windows.Forms.TextBox();
        this.m_buttonOK = new System.Windows.Forms.Button();
        this.m_buttonCancel = new System.Windows.Forms.Button();
        this.m_buttonExpand = new System.Windows.Forms.Button();
        this.m_lvVariables = new System.Windows.Forms.ListView();
        this.m_chName = new System.Windows.Forms.ColumnHeader();
        this.m_chType = new System.Windows.Forms.ColumnHeader();
        this.m_chValue = new System.Windows.Forms.ColumnHeader();
        this.m_combAppend = new System.Windows.Forms.ComboBox();
        this.m_toolTipErr = new System.Windows.Forms.ToolTip();
        this.SuspendLayout();
        // 
        // m_tbExpression
        // 
        this.m_tbExpression.Enabled = false;
        this.m_tbExpression.Location = new System.Drawing.Point(13, 13);
        this.m_tbExpression.Name = "m_tbExpression";
        this.m_tbExpression.Size = new System.Drawing.Size(208, 20);
        this.m_tbExpression.TabIndex = 0;
        this.m_tbExpression.Enter += new System.EventHandler(this.OntbExpressionEnter);
        // 
        // m_cbRespective
        // 
        this.m_cbRespective.AutoSize = true;
        this.m_cbRespective.Checked = true;
        this.m_cbRespective.Location = new System.Drawing.Point(13, 40);
        this.m_cbRespective.Name = "m_cbRespective";
        this.m_cbRespective.Size = new System.Drawing.Size(162, 17);
        this.m_cbRespective.TabIndex = 1;
        this.m_cbRespective.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_Expression_UseRespective");
        this.m_cbRespective.UseVisualStyleBackColor = true;
        this.m_cbRespective.CheckedChanged += new System.EventHandler(this.OncbRespectiveChanged);
        // 
        // m_label1
        // 
        this.m_label1.AutoSize = true;
        this.m_label1.Location = new System.Drawing.Point(10, 63);
        this.m_label1.Name = "m_label1";
        this.m_label1.Size = new System.Drawing.Size(14, 13);
        this.m_label1.TabIndex = 2;
        this.m_label1.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_Expression_X");
        // 
        // m_label2
        // 
        this.m_label2.AutoSize = true;
        this.m_label2.Location = new System.Drawing.Point(10, 89);
        this.m_label2.Name = "m_label2";
        this.m_label2.Size = new System.Drawing.Size(14, 13);
        this.m_label2.TabIndex = 3;
        this.m_label2.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_Expression_Y");
        // 
        // m_label3
        // 
        this.m_label3.AutoSize = true;
        this.m_label3.Location = new System.Drawing.Point(10, 115);
        this.m_label3.Name = "m_label3";
        this.m_label3.Size = new System.Drawing.Size(14, 13);
        this.m_label3.TabIndex = 4;
        this.m_label3.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_Expression_Z");
        // 
        // m_tbX
        // 
        this.m_tbX.Location = new System.Drawing.Point(30, 60);
        this.m_tbX.Name = "m_tbX";
        this.m_tbX.Size = new System.Drawing.Size(191, 20);
        this.m_tbX.TabIndex = 5;
        this.m_tbX.TextChanged += new System.EventHandler(this.OntbXTextChanged);
        this.m_tbX.Enter += new System.EventHandler(this.OntbXEnter);
        // 
        // m_tbY
        // 
        this.m_tbY.Location = new System.Drawing.Point(30, 86);
        this.m_tbY.Name = "m_tbY";
        this.m_tbY.Size = new System.Drawing.Size(191, 20);
        this.m_tbY.TabIndex = 6;
        this.m_tbY.TextChanged += new System.EventHandler(this.OntbYTextChanged);
        this.m_tbY.Enter += new System.EventHandler(this.OntbYEnter);
        // 
        // m_tbZ
        // 
        this.m_tbZ.Location = new System.Drawing.Point(30, 112);
        this.m_tbZ.Name = "m_tbZ";
        this.m_tbZ.Size = new System.Drawing.Size(191, 20);
        this.m_tbZ.TabIndex = 7;
        this.m_tbZ.TextChanged += new System.EventHandler(this.OntbZTextChanged);
        this.m_tbZ.Enter += new System.EventHandler(this.OntbZEnter);
        // 
        // m_buttonOK
        // 
        this.m_buttonOK.Location = new System.Drawing.Point(13, 136);
        this.m_buttonOK.Name = "m_buttonOK";
        this.m_buttonOK.Size = new System.Drawing.Size(75, 23);
        this.m_buttonOK.TabIndex = 8;
        this.m_buttonOK.Text = APModelingInfoApp.Instance.GetLocalizedString("BUTTON_OK");
        this.m_buttonOK.UseVisualStyleBackColor = true;
        this.m_buttonOK.Click += new System.EventHandler(this.OnbuttonOKClick);
        // 
        // m_buttonCancel
        // 
        this.m_buttonCancel.Location = new System.Drawing.Point(146, 136);
        this.m_buttonCancel.Name = "m_buttonCancel";
        this.m_buttonCancel.Size = new System.Drawing.Size(75, 23);
        this.m_buttonCancel.TabIndex = 9;
        this.m_buttonCancel.Text = APModelingInfoApp.Instance.GetLocalizedString("BUTTON_Cancel");
        this.m_buttonCancel.UseVisualStyleBackColor = true;
        this.m_buttonCancel.Click += new System.EventHandler(this.OnbuttonCancelClick);
        // 
        // m_buttonExpand
        // 
        this.m_buttonExpand.Location = new System.Drawing.Point(230, 13);
        this.m_buttonExpand.Name = "m_buttonExpand";
        this.m_buttonExpand.Size = new System.Drawing.Size(20, 20);
        this.m_buttonExpand.TabIndex = 10;
        this.m_buttonExpand.Text = ">";
        this.m_buttonExpand.UseVisualStyleBackColor = true;
        this.m_buttonExpand.Click += new System.EventHandler(this.OnbuttonExpandClick);
        // 
        // m_chName
        // 
        this.m_chName.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_Name");
        this.m_chName.Width = 60;
        // 
        // m_chType
        // 
        this.m_chType.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_Type");
        this.m_chType.Width = 60;
        // 
        // m_chValue
        // 
        this.m_chValue.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_GV_Value");
        this.m_chValue.Width = 120;
        // 
        // m_lvVariables
        // 
        this.m_lvVariables.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]{
                this.m_chName,
                this.m_chType,
                this.m_chValue});
        this.m_lvVariables.FullRowSelect = true;
        this.m_lvVariables.Location = new System.Drawing.Point(258, 4);
        this.m_lvVariables.MultiSelect = false;
        this.m_lvVariables.Name = "m_lvVariables";
        this.m_lvVariables.Size = new System.Drawing.Size(244, 139);
        this.m_lvVariables.TabIndex = 11;
        this.m_lvVariables.UseCompatibleStateImageBehavior = false;
        this.m_lvVariables.View = System.Windows.Forms.View.Details;
        this.m_lvVariables.DoubleClick += new System.EventHandler(this.OnlvVariablesDoubleClick);
        this.m_lvVariables.Enabled = false;
        // 
        // m_labelAppend
        // 
        this.m_labelAppend.AutoSize = true;
        this.m_labelAppend.Location = new System.Drawing.Point(258, 149);
        this.m_labelAppend.Name = "m_labelAppend";
        this.m_labelAppend.Size = new System.Drawing.Size(42, 13);
        this.m_labelAppend.TabIndex = 12;
        this.m_labelAppend.Text = APModelingInfoApp.Instance.GetLocalizedString("TXT_Expression_Append");
        this.m_labelAppend.Enabled = false;
        // 
        // m_combAppend
        // 
        this.m_combAppend.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.m_combAppend.FormattingEnabled = true;
        this.m_combAppend.Items.AddRange(new object[]{
            "+",
            "-",
            "*",
            "/"});
        this.m_combAppend.Location = new System.Drawing.Point(432, 147);
        this.m_combAppend.Name = "m_combAppend";
        this.m_combAppend.Size = new System.Drawing.Size(69, 21);
        this.m_combAppend.Text = "+";
        this.m_combAppend.TabIndex = 13;
        this.m_combAppend.Enabled = false;
        // 
        // ExpressionForm
        // 
        this.Location = new System.Drawing.Point(0, 0);
        this.ClientSize = new System.Drawing.Size(258, 171);
        this.Controls.Add(this.m_buttonExpand);
        this.Controls.Add(this.m_buttonCancel);
        this.Controls.Add(this.m_buttonOK);
        this.Controls.Add(this.m_tbZ);
        this.Controls.Add(this.m_tbY);
        this.Controls.Add(this.m_tbX);
        this.Controls.Add(this.m_labelAppend);
        this.Controls.Add(this.m_label3);
        this.Controls.Add(this.m_label2);
        this.Controls.Add(this.m_label1);
        this.Controls.Add(this.m_cbRespective);
        this.Controls.Add(this.m_tbExpression);
        this.Controls.Add(this.m_lvVariables);
        this.Controls.Add(this.m_combAppend);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ExpressionForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        this.Text = APModelingInfoApp.Instance.GetLocalizedString("FORM_ExpressionEditor");
        this.AcceptButton = this.m_buttonOK;
        this.CancelButton = this.m_buttonCancel;
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    // the variables an expression of the property can use: the element's local ones, then the global ones
    private unsafe bool GetVariables (ref List<MSVariantWrapper> values, ref List<string> names)
    {
        // Both lists are replaced and kept index-aligned, with local variables first and globals
        // after. The method always returns true.
        values = new List<MSVariantWrapper>();
        names = new List<string>();
        ApmElemNode node = null;
        // Only data item nodes and locator components supply an element node. Any other property
        // data yields globals only.
        if (this.m_propData is DataItemNode)
            node = ((DataItemNode)this.m_propData).ElementNode;
        else if (this.m_propData is LocatorComponent)
            node = ((LocatorComponent)this.m_propData).ElementNode;
        if (null != node)
            AddVariables (node.Variables, values, names);

        // The globals are loaded into a stack vector, copied into the lists, and destroyed before
        // returning.
        VariableVector globals = new VariableVector();
        VariableVector.LoadGlobals (&globals);
        AddVariables (&globals, values, names);
        VariableVector.Destroy (&globals);
        return true;
    }

    private static unsafe void AddVariables (VariableVector* variables, List<MSVariantWrapper> values, List<string> names)
    {
        // One scratch variant is reused for every index and freed after the loop.
        MSVariant* var = MSVariant.Create();
        for (int index = 0; index < VariableVector.GetCount (variables); index++)
        {
            VariableVector.GetValue (variables, index, var);
            values.Add (new MSVariantWrapper (var));
            names.Add (VariableVector.GetName (variables, index));
        }
        MSVariant.Free (var);
    }

    // a value of the converter's type, or an expression that evaluates with the element's variables
    private unsafe bool VerifyTextBox (TextBox tb)
    {
        // Text is trimmed before checking.
        string text = tb.Text.Trim();
        bool component = tb == this.m_tbX || tb == this.m_tbY || tb == this.m_tbZ;
        // Components are always Double. The single box uses ConverterType, set by the caller.
        MSVariant.VARTYPE type = component ? MSVariant.VARTYPE.Double : this.m_converterType;
        // The numeric-string check runs first, against the active model. The expression path runs
        // only if it fails.
        bool valid = StringFormatter.IsDoubleString (text, type, Bentley.Internal.MicroStation.ModelReference.Active);
        // Empty text skips evaluation and stays invalid.
        if (!valid && String.Empty != text)
        {
            MSVariant* var = MSVariant.Create();
            var->SetType (type);
            var->SetExpression (text);
            ElementEx element = (null == this.m_propData) ? null : this.m_propData.Element;
            // A result of 0 from Evaluate counts as success. With no property data or element,
            // null is passed as the element.
            valid = 0 == MSVariant.Evaluate (var, null == element ? null : element.Element);
            MSVariant.Free (var);
        }
        if (!valid)
        {
            // The error tooltip appears 5 pixels right of the box for 5000 ms.
            this.m_toolTipErr.Show (APModelingInfoApp.Instance.GetLocalizedString("TXT_InvalidString"), tb, tb.Width + 5, 0, 5000);
            this.HiliteErrorTextBox (tb);
        }
        return valid;
    }

    private void InitializeVariables()
    {
        List<MSVariantWrapper> values = null;
        List<string> names = null;
        bool ok = this.GetVariables (ref values, ref names);
        if (ok)
        {
            int index;
            // One row per variable: name, type and value string. The do-while is guarded by the
            // count, and an empty array adds nothing.
            ListViewItem[] lvItems = new ListViewItem[values.Count];

            index = 0;
            if (0 < values.Count)
            {
                do
                {
                    string[] items = new string[3];
                    items[0] = names[index];
                    items[1] = values[index].Type;
                    items[2] = values[index].StringValue;
                    lvItems[index] = new ListViewItem (items, -1);
                    index = index + 1;
                }while (index < values.Count);
            }

            this.m_lvVariables.Items.AddRange (lvItems);
        }
    }

    /// <summary>
    /// Clamps pt into the working area. Left and top are checked first, then right and bottom, so
    /// when the dialog is wider than the area the right edge wins. For example, with an area from 0
    /// to 1920 and Width 506, X 1800 becomes 1414. Returns true when pt was left unchanged.
    /// </summary>
    private bool VerifyLocation (ref System.Drawing.Point pt)
    {
        Boolean moved = false;
	    // Uses the screen holding the process's main window, and falls back to the primary screen.
	    System.Windows.Forms.Screen screenObj = System.Windows.Forms.Screen.FromHandle( Process.GetCurrentProcess().MainWindowHandle );
		System.Drawing.Rectangle rect =  new System.Drawing.Rectangle();
		if (null != screenObj)
			rect = screenObj.WorkingArea;
		else
			rect = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;

        if (pt.X < rect.Left)
        {
            pt.X = rect.Left;
            moved = true;
        }

        if (pt.Y < rect.Top)
        {
            pt.Y = rect.Top;
            moved = true;
        }

        if (this.Width + pt.X > rect.Right)
        {
            pt.X = rect.Right - this.Width;
            moved = true;
        }

        if (this.Height + pt.Y > rect.Bottom)
        {
            pt.Y = rect.Bottom - this.Height;
            moved = true;
        }

        return moved == false ? true : false;
    }

    /// <summary>
    /// Two independent choices, vector or scalar and expanded or collapsed, give four client sizes.
    /// Expanded vector is 506x171 with the list to the right. Expanded scalar is 258x241 with the
    /// list below. Collapsed vector is 258x171 and collapsed scalar is 258x75.
    /// </summary>
    private void LayoutDialog()
    {
        this.SuspendLayout();
        if (this.m_isVectorEditor)
        {
            this.m_cbRespective.Enabled = true;
            this.m_tbZ.Enabled = true;
            this.m_tbY.Enabled = true;
            this.m_tbX.Enabled = true;
            this.m_label1.Enabled = true;
            this.m_label2.Enabled = true;
            this.m_label3.Enabled = true;

            this.m_cbRespective.Visible = true;
            this.m_tbZ.Visible = true;
            this.m_tbY.Visible = true;
            this.m_tbX.Visible = true;
            this.m_label1.Visible = true;
            this.m_label2.Visible = true;
            this.m_label3.Visible = true;
        }
        else
        {
            // Unchecking first fires OncbRespectiveChanged, which enables and hooks the single
            // expression box. The component controls are then disabled and hidden.
            this.m_cbRespective.Checked = false;
            this.m_cbRespective.Enabled = false;
            this.m_tbZ.Enabled = false;
            this.m_tbY.Enabled = false;
            this.m_tbX.Enabled = false;
            this.m_label1.Enabled = false;
            this.m_label2.Enabled = false;
            this.m_label3.Enabled = false;

            this.m_cbRespective.Visible = false;
            this.m_tbZ.Visible = false;
            this.m_tbY.Visible = false;
            this.m_tbX.Visible = false;
            this.m_label1.Visible = false;
            this.m_label2.Visible = false;
            this.m_label3.Visible = false;
        }

        if (this.m_hasExpanded)
        {
            this.m_buttonExpand.Text = "<";
            this.m_lvVariables.Enabled = true;
            this.m_labelAppend.Enabled = true;
            this.m_combAppend.Enabled = true;

            this.m_lvVariables.Visible = true;
            this.m_labelAppend.Visible = true;
            this.m_combAppend.Visible = true;

            if (this.IsVectorEditor)
            {
                this.ClientSize = new System.Drawing.Size(506, 171);
                this.m_lvVariables.Location = new System.Drawing.Point(258, 4);
                this.m_labelAppend.Location = new System.Drawing.Point(258, 149);
                this.m_combAppend.Location = new System.Drawing.Point(432, 147);
                this.m_lvVariables.Size = new System.Drawing.Size(244, 139);
                this.m_labelAppend.Size = new System.Drawing.Size(42, 13);
                this.m_combAppend.Size = new System.Drawing.Size(69, 21);
                this.m_buttonOK.Location = new System.Drawing.Point(13, 136);
                this.m_buttonCancel.Location = new System.Drawing.Point(146, 136);
            }
            else
            {
                this.ClientSize = new System.Drawing.Size(258, 241);
                this.m_lvVariables.Location = new System.Drawing.Point(13, 40);
                this.m_labelAppend.Location = new System.Drawing.Point(13, 185);
                this.m_combAppend.Location = new System.Drawing.Point(152, 183);
                this.m_lvVariables.Size = new System.Drawing.Size(208, 139);
                this.m_labelAppend.Size = new System.Drawing.Size(42, 13);
                this.m_combAppend.Size = new System.Drawing.Size(69, 21);
                this.m_buttonOK.Location = new System.Drawing.Point(13, 207);
                this.m_buttonCancel.Location = new System.Drawing.Point(146, 207);
            }

            // The expanded dialog is larger, so its location is clamped again. It is assigned only
            // when VerifyLocation reports a change.
            System.Drawing.Point pt = this.Location;
            if (!this.VerifyLocation (ref pt))
            {
                this.Location = pt;
            }
        }
        else
        {
            this.m_buttonExpand.Text = ">";
            this.m_lvVariables.Enabled = false;
            this.m_labelAppend.Enabled = false;
            this.m_combAppend.Enabled = false;

            this.m_lvVariables.Visible = false;
            this.m_labelAppend.Visible = false;
            this.m_combAppend.Visible = false;

            if (this.IsVectorEditor)
            {
                this.ClientSize = new System.Drawing.Size(258, 171);
                this.m_buttonOK.Location = new System.Drawing.Point(13, 136);
                this.m_buttonCancel.Location = new System.Drawing.Point(146, 136);
            }
            else
            {
                this.ClientSize = new System.Drawing.Size(258, 75);
                this.m_buttonOK.Location = new System.Drawing.Point(13, 40);
                this.m_buttonCancel.Location = new System.Drawing.Point(146, 40);
            }
        }

        this.ResumeLayout (false);
        this.PerformLayout();
    }

    private void HiliteErrorTextBox (TextBox tb)
    {
        // A disabled box, such as a component in single-expression mode, cannot take focus, so
        // focus falls back to the expression box. If neither is enabled, nothing is selected.
        if (tb.Enabled)
		{
			tb.SelectAll();
			tb.Focus ();
		}
		else
		{
			if (this.m_tbExpression.Enabled)
			{
				this.m_tbExpression.SelectAll();
				this.m_tbExpression.Focus ();
			}
		}

	}

    private void AppendVariables (string var)
    {
		if (null != this.m_lastFocusTextBox)
		{
            string appendStr = String.Empty;
            string trimStr = this.m_lastFocusTextBox.Text.Trim();
            // The operator from the combo goes in front of the name unless the trimmed text is
            // empty or already ends in an operator. With "+" selected, "a" plus b gives "a+b",
            // "a*" gives "a*b" and "" gives "b".
            if (string.Empty != trimStr)
            {
                char lastChar = trimStr[trimStr.Length - 1];
                if ('+' == lastChar ||
                    '-' == lastChar ||
                    '*' == lastChar ||
                    '/' == lastChar)
                {
                    appendStr = var;
                }
                else
                {
                    appendStr = this.m_combAppend.Text + var;
                }
            }
            else
            {
                appendStr = var;
            }

            // The text is appended to the untrimmed text. In respective mode, changing a component
            // fires its TextChanged and updates the joined expression.
            this.m_lastFocusTextBox.Text = this.m_lastFocusTextBox.Text + appendStr;
		}
    }

    public bool VerifyExpression()
    {
		// In respective mode Expression is never empty, since it contains the ", " separators.
		// This all-empty check therefore only triggers in single-expression mode.
		if (String.Empty == this.ExpX &&
			 String.Empty == this.ExpY &&
			String.Empty == this.ExpZ &&
            String.Empty == this.Expression)
		{
			this.m_toolTipErr.Show (APModelingInfoApp.Instance.GetLocalizedString("TXT_InvalidString"), this.m_tbExpression, m_tbExpression.Width + 5, 0, 5000);
			this.HiliteErrorTextBox (this.m_tbExpression);
			return false;
		}

		// Components are checked in order X, Y, Z, and the first empty or invalid one stops the
		// check. An empty one only shows the tooltip, without moving focus.
		if (this.m_isVectorEditor && this.IsRespectiveChecked)
		{
			if (String.Empty != this.ExpX)
			{
				if (!this.VerifyTextBox (this.m_tbX))
					return false;

				if (String.Empty != this.ExpY)
				{
					if (!this.VerifyTextBox(this.m_tbY))
						return false;

					if (String.Empty != this.ExpZ)
					{
						if (!this.VerifyTextBox(this.m_tbZ))
							return false;
					}
					else
					{
                        this.m_toolTipErr.Show(APModelingInfoApp.Instance.GetLocalizedString("TXT_InvalidString"), this.m_tbZ, m_tbZ.Width + 5, 0, 5000);
						return false;
					}
				}
				else
				{
                    this.m_toolTipErr.Show(APModelingInfoApp.Instance.GetLocalizedString("TXT_InvalidString"), this.m_tbY, m_tbY.Width + 5, 0, 5000);
					return false;
				}
			}
			else
			{
                this.m_toolTipErr.Show(APModelingInfoApp.Instance.GetLocalizedString("TXT_InvalidString"), this.m_tbX, m_tbX.Width + 5, 0, 5000);
				return false;
			}
		}
		else
		{
			// The single box is checked with ConverterType.
			if (!this.VerifyTextBox(this.m_tbExpression))
				return false;
		}

		return true;
    }

    public unsafe void InitializeText()
    {
        // A string value becomes the single expression and switches off respective mode. A
        // three-element array fills X/Y/Z, each taken as a string or formatted through
        // m_converter. Any other value leaves the boxes as they are.
        if (this.m_isVectorEditor)
        {
            using (MSVariantWrapper wrapper = new MSVariantWrapper(this.m_var))
            {
                Object values = wrapper.Value;
                if (typeof(string) == values.GetType())
                {
                    this.Expression = (string)values;
                    this.IsRespectiveChecked = false;
                }
                else
                {
                    Object[] valArr = values as Object[];
                    if (null != valArr && 3 == valArr.Length)
                    {
                        if (typeof(string) == valArr[0].GetType())
                        {
                            this.ExpX = (string)valArr[0];
                        }
                        else
                        {
                            this.ExpX = m_converter.ConvertToString(this.m_propValue, null, -1, null, valArr[0]);
                        }

                        if (typeof(string) == valArr[1].GetType())
                        {
                            this.ExpY = (string)valArr[1];
                        }
                        else
                        {
                            this.ExpY = m_converter.ConvertToString(this.m_propValue, null, -1, null, valArr[1]);
                        }

                        if (typeof(string) == valArr[2].GetType())
                        {
                            this.ExpZ = (string)valArr[2];
                        }
                        else
                        {
                            this.ExpZ = m_converter.ConvertToString(this.m_propValue, null, -1, null, valArr[2]);
                        }


                    }
                }

                // The components are joined only if any is non-empty. For example "1", "" and "3"
                // give "1, , 3". The Expression setter then splits them back into the components.
                if (String.Empty != this.ExpX || String.Empty != this.ExpY || String.Empty != this.ExpZ)
                {
                    this.Expression = this.ExpX + ", " + this.ExpY + ", " + this.ExpZ;
                }

            }
        }
        else
        {
            using (MSVariantWrapper wrapper = new MSVariantWrapper(this.m_var))
            {
                this.Expression = wrapper.StringValue;
            }
        }
    }

    //----------------------------------------------------------------------+
    //	Expression
    //----------------------------------------------------------------------+
	public string Expression
	{
		get
		{
			// Respective mode joins the components with ", ". Otherwise the single box is used.
			// The result is trimmed either way.
			string ret = String.Empty;

			if (this.m_cbRespective.Checked)
			{
				ret = this.m_tbX.Text;
				ret = ret + ", ";
				ret = ret + this.m_tbY.Text;
				ret = ret + ", ";
				ret = ret + this.m_tbZ.Text;
			}
			else
			{
				ret = this.m_tbExpression.Text;
			}

			return ret.Trim();
		}

		set
		{
			// Fills the single box and, when the value has exactly three comma parts, the trimmed
			// components too.
			this.m_tbExpression.Text = value;
			string[] strArr = value.Split(new char[]{','});
			if (3 == strArr.Length)
			{
				this.m_tbX.Text = strArr[0].Trim();
				this.m_tbY.Text = strArr[1].Trim();
				this.m_tbZ.Text = strArr[2].Trim();
			}
		}
    }

	public string ExpX
	{
		get
		{
			// The component getters trim. The setters store the text as given.
			return m_tbX.Text.Trim();
		}
		set
		{
			this.m_tbX.Text = value;
		}
	}

	public string ExpY
	{
		get
		{
			return m_tbY.Text.Trim();
		}
		set
		{
			this.m_tbY.Text = value;
		}
	}

	public string ExpZ
	{
		get
		{
			return m_tbZ.Text.Trim();
		}
		set
		{
			this.m_tbZ.Text = value;
		}
	}

	public bool IsVectorEditor
    {
        get
        {
            return this.m_isVectorEditor;
        }

        set
        {
            // Relays out at once, so set it before the dialog is shown.
            this.m_isVectorEditor = value;
            this.LayoutDialog();
        }
    }


	public bool IsRespectiveChecked
	{
		get
		{
			return this.m_cbRespective.Checked;
		}
		set
		{
			this.m_cbRespective.Checked = value;
		}
	}

    public bool HasExpanded
    {
        get
        {
            return this.m_hasExpanded;
        }

        set
        {
            // Relays out at once. DisposeVariant saves this value to user preferences.
            this.m_hasExpanded = value;
            this.LayoutDialog();
        }
    }

	public unsafe MSVariant* MSVar
    {
        // The returned pointer stays owned by the dialog and is freed when it is disposed.
        get
        {
            return this.m_var;
        }

        set
        {
            // Assigning the pointer already held is ignored. Otherwise the old variant is freed
            // and a newly created one is filled by MSVariant.Copy from value, so the caller keeps
            // value.
            MSVariant* var = this.m_var;
            if (var != value)
            {
                if (null != var)
                {
					MSVariant.Free(var);
                }

                MSVariant * mv = MSVariant.Create();
                {
                    this.m_var = mv;
                    MSVariant.Copy (mv, value);
                }
            }

        }
    }

	/// <summary>
	/// Only VerifyTextBox reads it, for the single expression box.
	/// </summary>
	public MSVariant.VARTYPE ConverterType
	{
		set
		{
			this.m_converterType = value;
		}
		get
		{
			return this.m_converterType;
		}
	}

	protected override void Dispose(bool disposing)
    {
		// The finally block makes the base disposal run even if freeing the variant or saving the
		// preference throws.
		try
		{
			this.DisposeVariant();
		}
		finally
		{
            base.Dispose(disposing);
		}
    }
}
}
