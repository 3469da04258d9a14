/*
 * PicTure holds one picture record, and PicTure_BLL.Add writes it to the PicTure table through
 * SqlHelper, storing the category Guid as its string form.
 */
using System;
using SELSATORModel;
using ZoomLa.Common;

namespace SELSATORModel
{
    public class PicTure
    {
        public Guid PicCategID;
        public string PicUrl;
        public DateTime PicUpTime;
        public int PicSize;
    }
}

namespace BDUBLL
{
    public class PicTure_BLL
    {
        public void Add(PicTure pic)
        {
            SqlHelper.ExecuteTable("INSERT INTO PicTure (PicCategID, PicUrl, PicUpTime, PicSize) VALUES (@p0, @p1, @p2, @p3)",
                pic.PicCategID.ToString(), pic.PicUrl, pic.PicUpTime, pic.PicSize);
        }
    }
}
