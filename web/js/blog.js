// 分页：url 以 ? 结尾，page 当前页，pagecount 总页数
function pager(url, page, pagecount) {
    var s = "第 " + page + "/" + pagecount + " 页 ";
    for (var i = 1; i <= pagecount; i++) {
        s += (i == page) ? " [" + i + "] " : " <a href='" + url + "page=" + i + "'>" + i + "</a> ";
    }
    document.write(s);
}
// 按比例缩小图片到 w*h 以内
function ResizeImage(img, w, h) {
    var r = Math.min(w / img.width, h / img.height);
    if (r < 1) { img.width = img.width * r; img.height = img.height * r; }
}
