/*
 * Turns an attachment file name into HTML snippets for article pages and lists, and deletes
 * attachment files under ~/upfile. The markup is chosen from the extension returned by
 * Path.GetExtension, and the comparison is case-sensitive, so ".JPG" falls to the default branch.
 * DeleteUpfile is static and is called by the article edit and delete pages; the two formatting
 * methods are instance methods.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class Img
{
    public Img()
    {
    }
    /// <summary>
    /// Resolves both the upfile root and the target to absolute paths and deletes only when the
    /// target lies inside that root. A name containing "../" that resolves outside upfile is
    /// skipped without error, and File.Delete does nothing for a file that no longer exists.
    /// </summary>
    public static void DeleteUpfile(string name)//删除文章附件，只删upfile目录里的文件
    {
        // Trimming and then re-adding one separator makes basedir end in exactly one separator, so
        // a sibling folder such as "upfile2" fails the prefix test.
        string basedir = System.IO.Path.GetFullPath(HttpContext.Current.Server.MapPath("~/upfile/")).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
        string fullpath = System.IO.Path.GetFullPath(HttpContext.Current.Server.MapPath("~/upfile/" + name + ""));
        if (fullpath.StartsWith(basedir, StringComparison.OrdinalIgnoreCase))
        {
            System.IO.File.Delete(fullpath);
        }
    }
    /// <summary>
    /// The incoming strfiletype value is always overwritten. The method returns a download link
    /// (with the rar.gif icon for both .rar and .zip), a centered image scaled by
    /// ResizeImage(this,500,500) for .jpg, .jpeg, .gif and .png, or an empty string. A null name
    /// passes the check below, GetExtension gives null, and the default branch also returns the
    /// empty string.
    /// </summary>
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
    /// <summary>
    /// Uses the same extension test as upfiletype but returns only a small icon: rar.gif or zip.gif
    /// for archives, gif.gif for every image type, and no.gif for an empty name or any other
    /// extension.
    /// </summary>
    public string upfiletype1(string filename, string strfiletype)//文章列表附件小图
    {
        if (filename != "")
        {
            string type = System.IO.Path.GetExtension(filename);
            switch (type)
            {
                case ".rar":
                    strfiletype = "<img src='images/rar.gif' alt='压缩文件'>";
                    break;
                case ".zip":
                    strfiletype = "<img src='images/zip.gif' alt='压缩文件'>";
                    break;
                case ".jpg":
                    strfiletype = "<img src='images/gif.gif' alt='图片'>";
                    break;
                case ".jpeg":
                    strfiletype = "<img src='images/gif.gif' alt='图片'>";
                    break;
                case ".gif":
                    strfiletype = "<img src='images/gif.gif' alt='图片'>";
                    break;
                case ".png":
                    strfiletype = "<img src='images/gif.gif' alt='图片'>";
                    break;
                default:
                    strfiletype = "<img src='images/no.gif' alt='无附件'>";
                    break;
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
