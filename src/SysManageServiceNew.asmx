<%@ WebService Language="C#" CodeBehind="SysManageServiceNew.cs" Class="ERPOMS.SysManageServiceNew" %>
