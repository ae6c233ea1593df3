/*
 * Describes one navigation node: its dialog, its caption and condition expressions, the data nodes
 * for the male and female person, its help and topic names, its kind and its IDs. It is a plain
 * property bag. clone copies it member by member, assigning every property from the source, so
 * strings are shared while enums, ints and bools are copied.
 */
namespace DmDotNetCS
{
    public class TdbNodeData
    {
        /// <summary>
        /// Mann is the first member, so a new TdbNodeData has Mann as its Person until one is set;
        /// Invalid is not the default.
        /// </summary>
        public enum PersonType
        {
            Mann,
            Frau,
            Invalid
        }

        /// <summary>
        /// A fresh instance defaults to Node, the first member.
        /// </summary>
        public enum NaviNodeType
        {
            Node,
            Multi,
            Record,
            Help,
            HelpMulti,
        }
        public string DialogName { get; set; }
        public string VirtualCaptionExpr { get; set; }
        public string DialogCaptionExpr { get; set; }
        public string MaleDMNode { get; set; }
        public string FemaleDMNode { get; set; }
        public string AvailableExpr { get; set; }
        public string VisibleExpr { get; set; }
        public NaviNodeType NodeType { get; set; }
        public PersonType Person { get; set; }
        public string DataExistsExpr { get; set; }
        public string DataIsCompleteExpr { get; set; }
        public string StateInfoDMNodeName { get; set; }
        public string ExplainTextNodeName { get; set; }
        public int NodeID { get; set; }
        public int SpouseNodeID { get; set; }
        public bool isNoSpouseSet { get; set; }
        public string NodeName { get; set; }
        public string helpTopicName { get; set; }
        public string HelpTopicArgument { get; set; }
        public string RedThreadTopicName { get; set; }
        public string RedThreadSpouseTopicName { get; set; }

        /// <summary>
        /// Any property left out of this initializer would keep its default value in the clone.
        /// </summary>
        public TdbNodeData clone()
        {
            return new TdbNodeData()
            {
                DialogName = DialogName,
                DialogCaptionExpr = DialogCaptionExpr,
                VirtualCaptionExpr = VirtualCaptionExpr,
                MaleDMNode = MaleDMNode,
                FemaleDMNode = FemaleDMNode,
                AvailableExpr = AvailableExpr,
                VisibleExpr = VisibleExpr,
                NodeType = NodeType,
                Person = Person,
                DataExistsExpr = DataExistsExpr,
                DataIsCompleteExpr = DataIsCompleteExpr,
                StateInfoDMNodeName = StateInfoDMNodeName,
                ExplainTextNodeName = ExplainTextNodeName,
                NodeID = NodeID,
                SpouseNodeID = SpouseNodeID,
                isNoSpouseSet = isNoSpouseSet,
                NodeName = NodeName,
                helpTopicName = helpTopicName,
                HelpTopicArgument = HelpTopicArgument,
                RedThreadTopicName = RedThreadTopicName,
                RedThreadSpouseTopicName = RedThreadSpouseTopicName
            };
        }
    }
}
