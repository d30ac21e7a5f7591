<%@ Page Language="C#" AutoEventWireup="true" Inherits="FT.PaymentGateway.ProcessSendData" %>
