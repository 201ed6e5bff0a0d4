/*
 * Chooses how the inherited query designer initializes, based on the type of its bound command,
 * and returns false when there is no command.
 */
namespace Devart.Data.MySql.ReportingServices.Design
{
  using Microsoft.ReportingServices.DataProcessing;
  using Microsoft.ReportingServices.QueryDesigners;

  public class MySqlQueryDesigner : VDTQueryDesigner
  {
    public override bool InitializeQueryDesigner()
    {
      if (this.m_command == null)
      {
        return false;
      }
      switch (this.m_command.CommandType)
      {
        // Stored procedures and direct table access share one initialization path, text commands
        // take another, and any other type returns false.
        case CommandType.StoredProcedure:
        case CommandType.TableDirect:
          return base.InitializeStoredProcQueryDesigner();
        case CommandType.Text:
          return InitQueryDesigner();
      }
      return false;
    }
  }
}
