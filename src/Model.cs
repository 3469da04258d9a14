/*
 * Plain data holders with public fields. M_CommonData supplies one value per CommonModel column
 * for B_Content.AddContent, M_Node carries a node and its parent, and M_ModelInfo carries a
 * model's table name.
 */
using System;

namespace ZoomLa.Model
{
    public class M_CommonData
    {
        public int NodeID;
        public int ModelID;
        public string TableName;
        public string Title;
        public int Status;
        public string Inputer;
        public int EliteLevel;
        public string InfoID;
        public string SpecialID;
        public string PdfLink;
        public int UpDateType;
        public DateTime UpDateTime;
        public string ParentTree;
    }

    public class M_Node
    {
        public int NodeID;
        public int ParentID;
    }

    public class M_ModelInfo
    {
        public string TableName;
    }
}
