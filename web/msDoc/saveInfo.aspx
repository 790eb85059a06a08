<%@ Page Language="C#" AutoEventWireup="true" Inherits="msDoc_saveInfo" %>
