document.write("<img src='txt/flash/pic/1.gif' alt='' width='1' height='1' />");
