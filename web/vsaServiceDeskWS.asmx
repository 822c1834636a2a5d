<%@ WebService Language="C#" Class="Pridavex.ServiceDesk.WebService.vsaServiceDeskWS, ServiceDesk" %>
