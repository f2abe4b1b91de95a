using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

public class Img
{
    public Img()
    {
    }
    public string upfiletype(string filename, string strfiletype)//文章附件
    {
        if (filename != "")
        {
            string type = System.IO.Path.GetExtension(filename);
            switch (type)
            {
                case ".rar":
                    strfiletype = "相关附件：<img src='images/rar.gif' alt='其它文件格式' /><a href='upfile/" + filename + "' alt='压缩文件' />点击下载附件</a><br /><br />";
                    break;
                case ".zip":
                    strfiletype = "相关附件：<img src='images/rar.gif' alt='其它文件格式' /><a href='upfile/" + filename + "' alt='压缩文件' />点击下载附件</a><br /><br />";
                    break;
                case ".jpg":
                    strfiletype = "<center><img src='upfile/" + filename + "' alt='图片' onload='ResizeImage(this,500,500)'></center><br />";
                    break;
                case ".jpeg":
                    strfiletype = "<center><img src='upfile/" + filename + "' alt='图片' onload='ResizeImage(this,500,500)'></center><br />";
                    break;
                case ".gif":
                    strfiletype = "<center><img src='upfile/" + filename + "' alt='图片' onload='ResizeImage(this,500,500)'></center><br />";
                    break;
                case ".png":
                    strfiletype = "<center><img src='upfile/" + filename + "' alt='图片' onload='ResizeImage(this,500,500)'></center><br />";
                    break;
                default:
                    strfiletype = "";
                    break;
            }

            return strfiletype;
        }
        else
        {
            strfiletype = "";
            return strfiletype;
        }

    }
    public string upfiletype1(string filename, string strfiletype)//文章列表附件小图
    {
        if (filename != "")
        {
            string type = System.IO.Path.GetExtension(filename);
            var typeDict = new Dictionary<string, int>(6) {
            { ".rar", 0 },
            { ".zip", 1 },
            { ".jpg", 2 },
            { ".jpeg", 3 },
            { ".gif", 4 },
            { ".png", 5 }
        };
            int index;
            if (typeDict.TryGetValue(type, out index))
            {
                switch (index)
                {
                    case 0:
                        strfiletype = "<img src='images/rar.gif' alt='压缩文件'>";
                        break;
                    case 1:
                        strfiletype = "<img src='images/zip.gif' alt='压缩文件'>";
                        break;
                    case 2:
                        strfiletype = "<img src='images/gif.gif' alt='图片'>";
                        break;
                    case 3:
                        strfiletype = "<img src='images/gif.gif' alt='图片'>";
                        break;
                    case 4:
                        strfiletype = "<img src='images/gif.gif' alt='图片'>";
                        break;
                    case 5:
                        strfiletype = "<img src='images/gif.gif' alt='图片'>";
                        break;
                    default:
                        strfiletype = "<img src='images/no.gif' alt='无附件'>";
                        break;
                }
            }
            else
            {
                strfiletype = "<img src='images/no.gif' alt='无附件'>";
            }
            return strfiletype;
        }
        else
        {
            strfiletype = "<img src='images/no.gif' alt='无附件'>";
            return strfiletype;
        }
    }
}
