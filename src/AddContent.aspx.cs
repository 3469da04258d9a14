/*
 * Serves a mobile page that adds articles to a node and collects camera pictures. Page_Load
 * branches on the posted "type" and "action" fields. Image posts are decoded, saved as JPEG files
 * and queued in the session list "picList", and a later "imageS" post writes that queue to the
 * database. An "action" post adds an article and writes back a result code. Otherwise, with NodeID
 * and ModelID in the query string, Page_Load fills the shared table with model field values, which
 * Add_Click later submits along with the title, content and author rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SELSATORModel;
using BDUBLL;

using ZoomLa.Common;
using ZoomLa.BLL;
using ZoomLa.Model;
using ZoomLa.Components;
using System.Web.Services;

public partial class manage_Mobile_AddContent : CustomerPageAction
{
    protected B_Node bnode = new B_Node();
    protected B_Model bmode = new B_Model();
    protected B_ShowField bshow = new B_ShowField();
    protected B_ModelField bfield = new B_ModelField();
    protected B_Content bll = new B_Content();
    protected B_SpecInfo bspec = new B_SpecInfo();
    private B_Role RLL = new B_Role();
    protected B_NodeRole bNr = new B_NodeRole();
    private B_AuditingState ba = new B_AuditingState();
    private B_Admin badmin = new B_Admin();
    protected B_Sensitivity sll = new B_Sensitivity();
    protected bool createnew = true;
    /// <summary>
    /// Field rows handed to B_Content.AddContent, each holding a field name, a field type and a
    /// value; Page_Load fills it first, then the content and author rows are appended.
    /// </summary>
    protected DataTable table = new DataTable();
    private DataTable nodeInfo = new DataTable();
    /// <summary>
    /// Pictures queued for this request; PictureManage swaps in the session list when one exists,
    /// so uploads accumulate across requests.
    /// </summary>
    private List<PicTure> picList = new List<PicTure>();
    /// <summary>
    /// Accumulator for GetParentTree; it is never reset, so a second call on the same page instance
    /// prepends to the earlier result.
    /// </summary>
    public string returnnodelist = "";
    /// <summary>
    /// Set from the query string in Page_Load and read by Add_Click; they stay 0 when the query
    /// string lacks either id.
    /// </summary>
    protected int NodeID;
    protected int ModelID;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Image upload: the reply body is only the saved file's relative URL.
        if (Request.Form["type"] == "image")
        {
            Response.Clear();
            Response.ContentType = "text/plain";
            Response.Write(PictureManage(HttpContext.Current));
            // Response.End stops the request here, so none of the table setup below runs.
            Response.End();
            return;
        }
        else if (Request.Form["type"] == "imageS")
        {
            // Response.End inside the try raises ThreadAbortException; the filter on the catch
            // lets it pass, so the success reply is not replaced by an error message.
            try
            {
                // Writes every picture queued by earlier image posts; if the session holds no
                // list, the resulting exception's message is written back instead.
                picList = (List<PicTure>)Session["picList"];
                InsertToDB(picList);
                Response.Write("添加成功");
                Response.Flush();
                Response.End();
                return;
            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                Response.ContentType = "text/plain";
                Response.Write(ex.Message);
                Response.Flush();
                Response.End();
            }
        }
        else if (Request.Form["type"] == "clearSession")
        {
            // Only drops the queued pictures; the request then continues through the normal page
            // setup.
            Session.Remove("picList");
        }

        // Rows are filled by index, so this column order (name 0, type 1, value 2) must be kept.
        table.Columns.Add(new DataColumn("FieldName", typeof(string)));
        table.Columns.Add(new DataColumn("FieldType", typeof(string)));
        table.Columns.Add(new DataColumn("FieldValue", typeof(string)));
        if (Request.Form["action"] != null)//从手机版提交
        {
            string title = Request.Form["title"].ToString();
            string content = Request.Form["content"].ToString();
            if (String.IsNullOrEmpty(title) || String.IsNullOrEmpty(content))
            {
                // Reply codes: -1 for a missing title or content, -2 when adding throws, otherwise
                // the integer returned by AddContent.
                Response.Write("-1");
                Response.Flush();
                Response.End();
                return;
            }
            try
            {
                int nodeid;
                // TryParse leaves the out value at 0 when the field is absent or not a number.
                int.TryParse(Request.Form["nodeid"], out nodeid);

                int modelid;
                int.TryParse(Request.Form["modelid"], out modelid);

                Response.Write(AddContent(title, content, nodeid, modelid));
            }
            catch
            {
                Response.Write("-2");
            }
            Response.Flush();
            Response.End();
        }
        else if (!String.IsNullOrEmpty(Request.QueryString["NodeID"]) && !String.IsNullOrEmpty(Request.QueryString["ModelID"]))
        {
            ModelID = DataConverter.CLng(Request.QueryString["ModelID"]);
            NodeID = DataConverter.CLng(Request.QueryString["NodeID"]);
            DataTable tb = bfield.GetModelFieldList(ModelID).Tables[0];
            nodeInfo = bll.GetNode(NodeID.ToString());
            topWord.InnerText = "添加文章至:" + nodeInfo.Rows[0]["NodeName"].ToString();

            foreach (DataRow dr in tb.Rows)
            {
                // A double date field stores both posted dates, from "txt" + name and "txt_" +
                // name, as one value "date1|date2" in short date form.
                if (dr["FieldType"].ToString() == "DoubleDateType")
                {
                    DataRow r = table.NewRow();
                    r[0] = dr["FieldName"].ToString();
                    r[1] = "DoubleDateType";
                    DateTime d1 = DataConverter.CDate(Request.Form["txt" + dr["FieldName"].ToString()]);
                    DateTime d2 = DataConverter.CDate(Request.Form["txt_" + dr["FieldName"].ToString()]);
                    r[2] = d1.ToShortDateString() + "|" + d2.ToShortDateString();
                    table.Rows.Add(r);
                }
                else if (dr["FieldType"].ToString() == "FileType")
                {
                    // The field's Content is read as comma-separated key=value pairs: the first
                    // value says whether a size box is shown, the second names the field that gets
                    // the size; a row is added only when both are set.
                    string[] _txtHref = dr["Content"].ToString().Split(',');
                    bool _showText = DataConverter.CBool(_txtHref[0].Split('=')[1]);
                    string saveFile = _txtHref[1].Split('=')[1];
                    if ((_showText) && (saveFile != ""))
                    {
                        DataRow rr = table.NewRow();
                        rr[0] = saveFile;
                        rr[1] = "FileSize";
                        rr[2] = Request.Form["txt_" + saveFile];
                        table.Rows.Add(rr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds and saves the record for an article posted by the mobile client; in this path the
    /// table holds no model field rows, because the query-string branch is skipped.
    /// </summary>
    protected int AddContent(string title, string content, int nodeid, int modelid)
    {
        // The login name comes Base64-encoded in the ManageState cookie and is used as both
        // Inputer and the author field.
        string inputer = Request.Cookies["ManageState"]["LoginName"];
        inputer = StringHelper.Base64StringDecode(inputer);
        M_CommonData mcd = new M_CommonData();
        mcd.NodeID = nodeid;
        mcd.ModelID = modelid;
        mcd.TableName = bmode.GetModelById(modelid).TableName;
        // The title passes through the sensitivity filter before it is stored.
        mcd.Title = sll.ProcessSen(title);
        // A ContentConfig of 1 stores status 0; any other setting stores 99.
        if (SiteConfig.SiteOption.ContentConfig == 1)
        {
            mcd.Status = 0;
        }
        else
        {
            mcd.Status = 99;
        }
        mcd.Inputer = inputer;
        mcd.EliteLevel = 0;
        mcd.InfoID = "";
        mcd.SpecialID = "";
        mcd.PdfLink = "";
        mcd.UpDateType = 1;
        mcd.UpDateTime = DateTime.Now;
        mcd.ParentTree = GetParentTree(nodeid);

        DataRow r1 = table.NewRow();
        r1[0] = "content";
        r1[1] = "MultipleHtmlType";
        r1[2] = content;
        table.Rows.Add(r1);

        DataRow r2 = table.NewRow();
        r2[0] = "author";
        r2[1] = "TextType";
        r2[2] = inputer;
        table.Rows.Add(r2);
        return bll.AddContent(table, mcd);
    }

    /// <summary>
    /// Form version of AddContent. Page_Load runs before this click handler, so the table already
    /// holds the model field rows. A blank title or content returns without saving.
    /// </summary>
    protected void Add_Click(object sender, EventArgs e)
    {
        if (txtTitle.Text.Trim() == "" || txt_Content.Text.Trim() == "")
        {
            return;
        }
        string inputer = Request.Cookies["ManageState"]["LoginName"];
        inputer = StringHelper.Base64StringDecode(inputer);
        M_CommonData mcd = new M_CommonData();
        mcd.NodeID = NodeID;
        mcd.ModelID = ModelID;
        mcd.TableName = bmode.GetModelById(ModelID).TableName;
        mcd.Title = sll.ProcessSen(txtTitle.Text);
        if (SiteConfig.SiteOption.ContentConfig == 1)
        {
            mcd.Status = 0;
        }
        else
        {
            mcd.Status = 99;
        }
        mcd.Inputer = inputer;
        mcd.EliteLevel = 0;
        mcd.InfoID = "";
        mcd.SpecialID = "";
        mcd.PdfLink = "";
        mcd.UpDateType = 1;
        mcd.UpDateTime = DateTime.Now;
        mcd.ParentTree = GetParentTree(NodeID);

        DataRow r1 = table.NewRow();
        r1[0] = "content";
        r1[1] = "MultipleHtmlType";
        r1[2] = txt_Content.Text;
        table.Rows.Add(r1);

        DataRow r2 = table.NewRow();
        r2[0] = "author";
        r2[1] = "TextType";
        r2[2] = inputer;
        table.Rows.Add(r2);
        // The result goes into the hidden Info field, and the boxes are cleared for the next
        // entry.
        Info.Value = bll.AddContent(table, mcd).ToString();
        txtTitle.Text = "";
        txt_Content.Text = "";

    }
    /// <summary>
    /// 获得组件父类关系
    /// </summary>
    /// <param name="NodeID"></param>
    /// <returns></returns>
    public string GetParentTree(int NodeID)
    {
        M_Node model = bnode.GetNodeXML(NodeID);
        // Recursion prepends each ancestor, so node 5 whose parent 2 has parent 0 gives "5,", then
        // "2,5,", and ",2,5," after the wrap below.
        returnnodelist = NodeID + "," + returnnodelist;
        // Recursion stops when the looked-up node's NodeID or ParentID is not positive.
        if (model.NodeID > 0 && model.ParentID > 0)
        {
            GetParentTree(model.ParentID);
        }
        // Every recursion level runs this wrap, but it adds a comma only where one is missing at
        // either end.
        if (returnnodelist != "")
        {
            if (BaseClass.Left(returnnodelist, 1) != ",")
            {

                returnnodelist = "," + returnnodelist;
            }
            if (BaseClass.Right(returnnodelist, 1) != ",")
            {

                returnnodelist = returnnodelist + ",";
            }
        }
        return returnnodelist;
    }

    protected Image Base64ToImage(string base64String)
    {
        // Invalid Base64 makes Convert.FromBase64String throw a FormatException.
        byte[] imageBytes = Convert.FromBase64String(base64String);
        MemoryStream stream = new MemoryStream(imageBytes, 0, imageBytes.Length);
        stream.Write(imageBytes, 0, imageBytes.Length);
        return Image.FromStream(stream, true);
    }

    protected string PictureManage(HttpContext context)
    {
        context.Response.ContentType = "text/plain";
        // The posted "data" value goes straight to Base64 decoding, so it must be bare Base64 with
        // no data URL prefix.
        string b64Str = context.Request["data"];
        Image pic = Base64ToImage(b64Str);
        string savePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "UploadFiles/Camera/";
        string relativelyPath = "/UploadFiles/Camera/";
        DirectoryInfo dir = new DirectoryInfo(savePath);
        if (!dir.Exists)
        {
            dir.Create();
        }
        Random random = new Random();
        DateTime now = DateTime.Now;
        // The name is the unpadded date and time digits plus a number from 100 to 9606: Next(99)
        // gives 0 to 98, and 98 * 97 + 100 = 9606.
        string fileName = now.Year.ToString() +
            now.Month.ToString() +
            now.Day.ToString() +
            now.Hour.ToString() +
            now.Minute.ToString() +
            now.Second.ToString() +
            Convert.ToString(random.Next(99) * 97 + 100);
        string fullName = fileName + ".jpg";
        pic.Save(savePath + fullName, ImageFormat.Jpeg);
        pic.Dispose();

        PicTure pt = new PicTure();
        // Every camera picture is filed under this fixed category.
        pt.PicCategID = new Guid("b45b9eec-6e88-4e54-a6c4-73374be87496");
        pt.PicUrl = relativelyPath + fullName;
        pt.PicUpTime = DateTime.Now;
        pt.PicSize = (int)new FileInfo(savePath + fullName).Length;
        // Appends to the session list if there is one, otherwise to this request's new list, then
        // stores it back under the same key.
        if (Session["picList"] != null)
        {
            picList = (List<PicTure>)Session["picList"];
        }
        picList.Add(pt);
        Session.Add("picList", picList);
        return relativelyPath + fullName;

    }

    /// <summary>
    /// Saves each picture through a new PicTure_BLL instance; the session list is left in place
    /// afterwards.
    /// </summary>
    protected void InsertToDB(List<PicTure> list)
    {
        foreach (PicTure pt in list)
        {
            PicTure_BLL b = new PicTure_BLL();
            b.Add(pt);
        }
    }

    /// <summary>
    /// Static page method that client script can call; it returns a fixed greeting.
    /// </summary>
    [WebMethod]
    public static string SayHello()
    {
        return "Hello Ajax!";
    }
}
