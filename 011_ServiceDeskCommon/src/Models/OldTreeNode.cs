/*
 * Plain data carrier for a tree node: names, icon, category and two references as strings, plus
 * share, presentation, object, folder, type, node, partition, transaction and effective IDs
 * defaulting to 0.
 */
namespace ServiceDesk.Common.Models
{
    public class OldTreeNode
    {
        public string name;
        public string description;
        public decimal shareFK = 0;
        public decimal treePresFK = 0;
        public decimal treeNodeObjectFK = 0;
        public decimal parentFolderFK = 0;
        public decimal treeNodeTypeFK = 0;
        public string treeNodeIcon;
        public string treeNodeCategory;
        public decimal nodeID = 0;
        public string treeNodeRef1;
        public decimal partitionID = 0;
        public string treeNodeRef2;
        public decimal tranID = 0;
        public decimal effID = 0;
    }
}
