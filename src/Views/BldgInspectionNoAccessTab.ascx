<%@ Control Language="C#" Inherits="Welririx.CDR.Building.BldgInspectionNoAccessTab" %>
You do not have access to view the information of this inspection.
