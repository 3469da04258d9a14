using System.Configuration;
using ZoomLa.Common;

namespace ZoomLa.Components
{
    public static class SiteConfig
    {
        public static readonly SiteOption SiteOption = new SiteOption();
    }

    /// <summary>
    /// 网站选项, 取自 Web.config 的 appSettings
    /// </summary>
    public class SiteOption
    {
        /// <summary>
        /// 1: 新内容待审核; 其他: 直接发布
        /// </summary>
        public int ContentConfig = DataConverter.CLng(ConfigurationManager.AppSettings["ContentConfig"]);
    }
}
