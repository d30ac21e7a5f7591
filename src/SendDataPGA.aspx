<%@ Page Language="C#" AutoEventWireup="true" Inherits="FT.PaymentGateway.SendDataPG" %>
<!-- #include file="SendDataPG.inc" -->
