<%@ WebService Language="C#" CodeBehind="DD_OrderServiceNew2.asmx.cs" Class="ERPOMS.DD_OrderServiceNew" %>
