/*
 * Business classes that read and write site tables through SqlHelper.ExecuteTable with positional
 * @p parameters. AddContent is the write path: it inserts a row into the model table the caller
 * names, then inserts a CommonModel row that points at it through ItemID. The other classes load
 * node, model, field or sensitive-word data, and six of them have no members.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZoomLa.Common;
using ZoomLa.Model;

namespace ZoomLa.BLL
{
    public class B_Node
    {
        /// <summary>
        /// 取节点, 不存在时 NodeID 为 0
        /// </summary>
        public M_Node GetNodeXML(int NodeID)
        {
            // The node is created before the query, so a missing node still yields an instance
            // whose ParentID is also 0; only the first row is read.
            M_Node node = new M_Node();
            DataTable table = SqlHelper.ExecuteTable("SELECT NodeID, ParentID FROM Node WHERE NodeID = @p0", NodeID);
            if (table.Rows.Count > 0)
            {
                node.NodeID = Convert.ToInt32(table.Rows[0]["NodeID"]);
                node.ParentID = Convert.ToInt32(table.Rows[0]["ParentID"]);
            }
            return node;
        }
    }

    public class B_Content
    {
        /// <summary>
        /// Returns all Node columns, or an empty table when no row matches.
        /// </summary>
        public DataTable GetNode(string NodeID)
        {
            return SqlHelper.ExecuteTable("SELECT * FROM Node WHERE NodeID = @p0", NodeID);
        }

        /// <summary>
        /// 先写模型表(每行 FieldName = FieldValue), 再写内容总表, 返回内容总表的新 ID
        /// </summary>
        public int AddContent(DataTable table, M_CommonData data)
        {
            List<string> names = new List<string>();
            List<string> marks = new List<string>();
            List<object> values = new List<object>();
            foreach (DataRow row in table.Rows)
            {
                // The placeholder is numbered from names.Count before the name is added, so row i
                // gets @p{i}, matching ExecuteTable's positional naming: rows (Title,"a") and
                // (content,"b") give "(Title, content) VALUES (@p0, @p1)".
                marks.Add("@p" + names.Count);
                names.Add(row["FieldName"].ToString());
                values.Add(row["FieldValue"]);
            }
            // last_insert_rowid() stays in the same command because each ExecuteTable call opens
            // its own connection. The model row's ID it returns becomes ItemID below, so this
            // insert must run first.
            DataTable item = SqlHelper.ExecuteTable("INSERT INTO " + data.TableName + " (" + string.Join(", ", names) + ") VALUES ("
                + string.Join(", ", marks) + "); SELECT last_insert_rowid()", values.ToArray());
            DataTable common = SqlHelper.ExecuteTable("INSERT INTO CommonModel (NodeID, ModelID, ItemID, TableName, Title, Status, Inputer, EliteLevel,"
                + " InfoID, SpecialID, PdfLink, UpDateType, UpDateTime, ParentTree) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9,"
                + " @p10, @p11, @p12, @p13); SELECT last_insert_rowid()", data.NodeID, data.ModelID, item.Rows[0][0], data.TableName, data.Title,
                data.Status, data.Inputer, data.EliteLevel, data.InfoID, data.SpecialID, data.PdfLink, data.UpDateType, data.UpDateTime, data.ParentTree);
            return Convert.ToInt32(common.Rows[0][0]);
        }
    }

    public class B_Model
    {
        public M_ModelInfo GetModelById(int ModelID)
        {
            M_ModelInfo model = new M_ModelInfo();
            // An unknown ModelID returns no row, so Rows[0] throws.
            model.TableName = SqlHelper.ExecuteTable("SELECT TableName FROM Model WHERE ModelID = @p0", ModelID).Rows[0]["TableName"].ToString();
            return model;
        }
    }

    public class B_ModelField
    {
        public DataSet GetModelFieldList(int ModelID)
        {
            DataSet set = new DataSet();
            set.Tables.Add(SqlHelper.ExecuteTable("SELECT FieldName, FieldType, Content FROM ModelField WHERE ModelID = @p0", ModelID));
            return set;
        }
    }

    public class B_Sensitivity
    {
        /// <summary>
        /// 把敏感词表中的每个词替换为同样长度的 *
        /// </summary>
        public string ProcessSen(string text)
        {
            // Words are applied one after another: with the word "赌博", "赌博新闻" becomes "**新闻". An
            // empty stored word would make string.Replace throw.
            foreach (DataRow row in SqlHelper.ExecuteTable("SELECT Word FROM Sensitivity").Rows)
            {
                string word = row["Word"].ToString();
                text = text.Replace(word, new string('*', word.Length));
            }
            return text;
        }
    }

    public class B_ShowField { }
    public class B_SpecInfo { }
    public class B_Role { }
    public class B_NodeRole { }
    public class B_AuditingState { }
    public class B_Admin { }
}
