<%@ Page Language="C#" Inherits="exit" %>
