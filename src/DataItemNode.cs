/*
 * Presents one dimension of a feature as a property item. The node holds only the dimension's
 * index and reaches the native DisplayDimension through its parent FeatureNode each time. Reads
 * and writes go straight to that dimension's value, and SetVariant marks it modified so the parent
 * feature writes all its dimensions back to the element. Lock, element and feature id come from
 * the parent chain, with locked and an empty element as the answers when no FeatureNode parent is
 * set.
 */
using Bentley.Interop.MicroStationDGN;
using Bentley.Properties;
using Bentley.Ustn.Element;
using Bentley.Ustn.Helpers;
using Bentley.Ustn.Relationship;

namespace Bentley.APModeling.Info
{
    public partial class DataItemNode : BaseDataNode, IPropertyData
    {
        /// <summary>
        /// Parameter index read from the dimension in the constructor; it stays 0 when the
        /// dimension is missing.
        /// </summary>
        private int m_currentId;

        private int m_dimensionId;

        private IDataOption m_dataOption;

        /// <summary>
        /// Starts at -1 and changes only through the IndexOf3d setter.
        /// </summary>
        private int indexOf3d;

        private MonikerType m_monikerType;

        public unsafe DataItemNode(FeatureNode parent, int dimensionId)
        {
            // Parent must be set first, because Dimension finds the dimensions through it.
            Parent = parent;
            m_dimensionId = dimensionId;
            indexOf3d = -1;
            DisplayDimension* dimension = Dimension;
            if (dimension != null)
            {
                Name = DisplayDimension.GetName(dimension);
                m_currentId = DisplayDimension.GetParameterIndex(dimension);
                m_monikerType = (MonikerType)DisplayDimension.GetMonikerKind(dimension);
                // The data option is looked up by the feature's tool name, this item's name and
                // the dimension's current value.
                m_dataOption = ToolSettingDoc.Instance.GetDataOption(parent.ToolName, Name, DisplayDimension.GetValue(dimension), ModelRef);
            }
        }

        // the dimension of the feature that shows this item
        public unsafe DisplayDimension* Dimension
        {
            get
            {
                if (FeatureNode == null || FeatureNode.Dimensions == null)
                {
                    return null;
                }
                DimensionVector* dimensions = (DimensionVector*)FeatureNode.Dimensions;
                // Only the upper bound is checked: with 3 dimensions, ids 0 to 2 give a dimension
                // and 3 gives null.
                return m_dimensionId < DimensionVector.GetCount(dimensions) ? DimensionVector.GetAt(dimensions, m_dimensionId) : null;
            }
        }

        public IDataOption DataOption
        {
            get
            {
                return m_dataOption;
            }
        }

        public bool HasReplicator
        {
            get
            {
                return MonikerType.Replicator == m_monikerType;
            }
        }

        public unsafe bool GetVariant(MSVariant* var)
        {
            DisplayDimension* dimension = Dimension;
            if (dimension == null)
            {
                return false;
            }
            // Copies the value out into the caller's variant. When the dimension is missing, it
            // returns false and var is untouched.
            MSVariant.Copy(var, DisplayDimension.GetValue(dimension));
            return true;
        }

        // the value of the item changed in its dimension, which SynchrToElement writes
        public unsafe void SetVariant(MSVariant* var)
        {
            DisplayDimension* dimension = Dimension;
            if (dimension != null)
            {
                MSVariant.Copy(DisplayDimension.GetValue(dimension), var);
                // The modified mark is what IsModified reads and what FeatureNode clears after a
                // successful write.
                DisplayDimension.SetModified(dimension, true);
            }
        }

        public unsafe bool IsExpression
        {
            get
            {
                // False when the dimension is missing, so Expression then returns an empty string.
                return Dimension != null && DisplayDimension.GetValue(Dimension)->IsExpression();
            }
        }

        public unsafe string Expression
        {
            get
            {
                return IsExpression ? new string(DisplayDimension.GetValue(Dimension)->GetExpression()) : string.Empty;
            }
        }

        // the text of the value
        public string ValueString
        {
            get
            {
                return Module1.MSVariantExGetDataText(this, false);
            }
        }

        public unsafe bool GetHistoryNode(HistoryNode* history)
        {
            bool historyNode;
            if (FeatureNode != null)
            {
                historyNode = FeatureNode.GetHistoryNode(history);
            }
            else
            {
                historyNode = false;
            }
            return historyNode;
        }

        public virtual object Clone()
        {
            // The clone is rebuilt from the same feature and index, so its values are read again
            // and IndexOf3d starts at -1.
            return new DataItemNode(FeatureNode, m_dimensionId);
        }

        public override bool SynchrToElement()
        {
            bool flag;
            if (FeatureNode != null)
            {
                // Writes the whole feature, with every one of its dimensions, not only this item.
                flag = FeatureNode.SynchrToElement();
            }
            else
            {
                flag = false;
            }
            return flag;
        }

        public FeatureNode FeatureNode
        {
            get
            {
                return Parent as FeatureNode;
            }
        }

        public int FeatureId
        {
            get
            {
                int currentId;
                if (FeatureNode != null)
                {
                    currentId = FeatureNode.CurrentId;
                }
                else
                {
                    currentId = -1;
                }
                return currentId;
            }
        }

        public ApmElemNode ElementNode
        {
            get
            {
                ApmElemNode apmElemNode;
                if (Parent == null)
                {
                    apmElemNode = null;
                }
                else
                {
                    // The element node is the parent of the feature, two levels up from this item.
                    apmElemNode = (Parent.Parent as ApmElemNode);
                }
                return apmElemNode;
            }
        }

        public int CurrentId
        {
            get
            {
                return m_currentId;
            }
        }

        public int DimensionId
        {
            get
            {
                return m_dimensionId;
            }
        }

        public unsafe bool IsVisible
        {
            get
            {
                return Module1.Dimensions_GetVisible(Dimension);
            }
        }

        public unsafe bool IsReadOnly
        {
            get
            {
                // Read-only either by the dimension itself or by the lock of the feature chain.
                return Module1.Dimensions_IsReadOnly(Dimension) || IsLocked;
            }
        }

        public bool IsMoniker
        {
            get
            {
                return MonikerType.Unknown != m_monikerType;
            }
        }

        public MonikerType MonikerType
        {
            get
            {
                return m_monikerType;
            }
        }

        public override ElementEx Element
        {
            get
            {
                ElementEx element;
                if (FeatureNode != null)
                {
                    element = FeatureNode.Element;
                }
                else
                {
                    element = new ElementEx();
                }
                return element;
            }
        }

        public override bool IsLocked
        {
            get
            {
                bool isLocked;
                if (FeatureNode != null)
                {
                    isLocked = FeatureNode.IsLocked;
                }
                else
                {
                    isLocked = true;
                }
                return isLocked;
            }
        }

        public override unsafe bool IsModified
        {
            get
            {
                // Reads the dimension's modified mark set by SetVariant, not the state of any
                // children.
                return Module1.Dimensions_IsModified(Dimension);
            }
        }

        public virtual int IndexOf3d
        {
            get
            {
                return indexOf3d;
            }
            set
            {
                indexOf3d = value;
            }
        }
    }
}
