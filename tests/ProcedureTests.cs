/*
 * Runs the project-deletion and audit procedures against a fresh SQLite database for each test,
 * then checks the user messages and the rows of ACMPROY10 and AACT. The constructor builds the
 * database from schema.sql plus the row ('P1', 'A'). It points the Default data store at that
 * database and puts user U7, Ana, into the session. Dispose closes the context's connections and
 * then deletes the file. Rows reads each column as a string and joins each row with '|', so an
 * expected audit row is Audited followed by the message text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Programs;
using Microsoft.Data.Sqlite;
using Xunit;

// One class, so the tests run one at a time: each points GX_CONNECTION_Default at its own
// database, made from src/schema.sql with project P1 in it.
public class ProcedureTests : IDisposable
{
   /// <summary>
   /// The first four AACT columns for user U7, Ana, joined with '|', with a trailing '|' so the
   /// audited message text can be appended directly.
   /// </summary>
   const string Audited = "U7|Ana|prc_act_eliminacion_proyecto|prc_act_eliminacion_tarea Copy1|";
   /// <summary>
   /// The project name "Obra &lt;1&gt;" shows HTML-escaped inside &lt;B&gt; as "Obra
   /// &amp;lt;1&amp;gt;", followed by the [[warning]] tag.
   /// </summary>
   const string Deleted = "Se ha eliminado el proyecto <B>Obra &lt;1&gt;</B> [[warning]]";

   readonly string database = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
   readonly GxContext context = new GxContext();

   public ProcedureTests()
   {
      // Runs the whole schema plus the insert as one command; it returns no rows, so the result is
      // ignored.
      Rows(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")) + "INSERT INTO ACMPROY10 VALUES ('P1', 'A');");
      // This must be set before LoadDataStores, which reads the GX_CONNECTION_ variables at the
      // moment it runs.
      Environment.SetEnvironmentVariable("GX_CONNECTION_Default", "Data Source=" + database);
      DataStoreUtil.LoadDataStores(context);
      context.GetSession().Set("SES_CODIGO_USUARIO", "U7");
      context.GetSession().Set("SES_NOMBRE_USUARIO", "Ana");
   }

   public void Dispose()
   {
      context.CloseConnections();
      File.Delete(database);
   }

   List<string> Rows(string sql)
   {
      // With pooling off, disposing the connection releases the database file rather than keeping
      // it open in a pool.
      using var connection = new SqliteConnection("Data Source=" + database + ";Pooling=false");
      connection.Open();
      using var command = connection.CreateCommand();
      command.CommandText = sql;
      using var reader = command.ExecuteReader();
      var rows = new List<string>();
      while (reader.Read())
      {
         var values = new string[reader.FieldCount];
         for (var i = 0; i < values.Length; i++)
            values[i] = reader.GetString(i);
         rows.Add(string.Join("|", values));
      }
      return rows;
   }

   [Fact]
   public void DeletingAProjectMarksItAndAuditsTheMessage()
   {
      new prc_act_eliminacion_proyecto(context).execute("P1", "Obra <1>");
      Assert.Equal(new[] { Deleted }, context.GX_msglist);
      Assert.Equal(new[] { "P1|E" }, Rows("SELECT * FROM ACMPROY10"));
      // The audited text is exactly the message shown to the user.
      Assert.Equal(new[] { Audited + Deleted }, Rows("SELECT * FROM AACT"));
   }

   [Fact]
   public void AnUnknownProjectChangesNothingButIsAudited()
   {
      new prc_act_eliminacion_proyecto(context).execute("P2", "Otra");
      const string notFound = "No se ha encontrado el proyecto <B>Otra</B> [[warning]]";
      Assert.Equal(new[] { notFound }, context.GX_msglist);
      Assert.Equal(new[] { "P1|A" }, Rows("SELECT * FROM ACMPROY10"));
      Assert.Equal(new[] { Audited + notFound }, Rows("SELECT * FROM AACT"));
   }

   [Fact]
   public void ADatabaseErrorIsReportedAndAudited()
   {
      // Without the table, the deletion's SQL fails, so the message carries SQLite's error.
      Rows("DROP TABLE ACMPROY10");
      new prc_act_eliminacion_proyecto(context).execute("P1", "Obra");
      var message = Assert.Single(context.GX_msglist);
      Assert.StartsWith("Error al eliminar el proyecto:<B>Obra</B>, SQLite Error", message);
      Assert.EndsWith(" [[danger]]", message);
      Assert.Equal(new[] { Audited + message }, Rows("SELECT * FROM AACT"));
   }

   [Fact]
   public void ASubmittedDeletionRunsInTheBackgroundForTheSameUser()
   {
      new prc_act_eliminacion_proyecto(context).executeSubmit("P1", "Obra <1>");
      var deadline = DateTime.UtcNow.AddSeconds(30);
      // executeSubmit returns before the background work ends, so the test polls AACT every 50 ms,
      // for up to 30 s, and treats the first audit row as the sign that the work is done.
      while (Rows("SELECT * FROM AACT").Count == 0 && DateTime.UtcNow < deadline)
         Thread.Sleep(50);
      Assert.Equal(new[] { "P1|E" }, Rows("SELECT * FROM ACMPROY10"));
      Assert.Equal(new[] { Audited + Deleted }, Rows("SELECT * FROM AACT"));
   }

   [Fact]
   public void AnAuditEntryBecomesOneRow()
   {
      // A direct audit call stores its five arguments as one row, in argument order.
      new pract_guardar_auditoria(context).execute("U1", "Eva", "pgm", "desc", "texto");
      Assert.Equal(new[] { "U1|Eva|pgm|desc|texto" }, Rows("SELECT * FROM AACT"));
   }

   [Fact]
   public void AFailedSubmittedAuditIsLoggedAndTheProcessGoesOn()
   {
      // Without AACT, the background insert fails.
      Rows("DROP TABLE AACT");
      var log = new StringWriter();
      var error = Console.Error;
      // Standard error is redirected so that the error logged by the failed audit can be read, and
      // the finally block restores it even if a call throws.
      Console.SetError(log);
      try
      {
         var audit = new pract_guardar_auditoria(context);
         audit.executeSubmit("U1", "Eva", "pgm", "desc", "texto");
         // exitApplication waits for the submitted work to finish, so the log is complete before
         // it is checked.
         audit.exitApplication();
      }
      finally
      {
         Console.SetError(error);
      }
      Assert.Contains("no such table: AACT", log.ToString());
   }
}
