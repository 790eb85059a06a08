<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_XSWJ" %>
