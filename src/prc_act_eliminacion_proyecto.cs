/*
 * Sets ProyEstReg to "E" on one project row in ACMPROY10, reports the outcome to the user message
 * list, and submits an audit entry through pract_guardar_auditoria. executePrivate runs cursor 0,
 * a locking SELECT by ProyId, and runs cursor 1, the UPDATE, for the first row found.
 * prc_act_eliminacion_proyecto__default defines both statements and maps their parameters and
 * results. initialize creates the P00362 arrays, getResults fills them, and the loop reads them at
 * index 0. cleanup commits the data store, closes connections when the instance owns its context,
 * and exits the application.
 */
using GeneXus.Application;
using GeneXus.Cache;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
using GeneXus.Http;
using GeneXus.Procedure;
using GeneXus.Mail;
using GeneXus.Printer;
using GeneXus.Search;
using GeneXus.Resources;
using GeneXus.Reorg;
using GeneXus.Utils;
using GeneXus.XML;
using System;
using System.Data;
using System.Threading;
using GeneXus.Programs;
namespace GeneXus.Programs {
   public class prc_act_eliminacion_proyecto : GXProcedure
   {
      /// <summary>
      /// Owns a new context, so cleanup closes its connections; it also sets the default theme.
      /// </summary>
      public prc_act_eliminacion_proyecto( )
      {
         context = new GxContext( ) ;
         DataStoreUtil.LoadDataStores( context);
         dsAFPrivado = context.GetDataStore("AFPrivado");
         dsDefault = context.GetDataStore("Default");
         IsMain = true;
         context.SetDefaultTheme("TemaAdminLTE");
      }

      /// <summary>
      /// Shares the caller's context; cleanup still commits on it but leaves its connections open.
      /// </summary>
      public prc_act_eliminacion_proyecto( IGxContext context )
      {
         this.context = context;
         IsMain = false;
         dsAFPrivado = context.GetDataStore("AFPrivado");
         dsDefault = context.GetDataStore("Default");
      }

      public void release( )
      {
      }

      public void execute( string aP0_ProyId ,
                           string aP1_ProyNom )
      {
         this.AV10ProyId = aP0_ProyId;
         this.AV11ProyNom = aP1_ProyNom;
         initialize();
         executePrivate();
      }

      /// <summary>
      /// Runs the same work on a thread-pool thread with a separate instance; the caller gets no
      /// result, and failures reach only the event log.
      /// </summary>
      public void executeSubmit( string aP0_ProyId ,
                                 string aP1_ProyNom )
      {
         prc_act_eliminacion_proyecto objprc_act_eliminacion_proyecto;
         objprc_act_eliminacion_proyecto = new prc_act_eliminacion_proyecto();
         objprc_act_eliminacion_proyecto.AV10ProyId = aP0_ProyId;
         objprc_act_eliminacion_proyecto.AV11ProyNom = aP1_ProyNom;
         objprc_act_eliminacion_proyecto.context.SetSubmitInitialConfig(context);
         objprc_act_eliminacion_proyecto.initialize();
         ThreadPool.QueueUserWorkItem(PropagateCulture(new WaitCallback (executePrivateCatch)), objprc_act_eliminacion_proyecto);
      }

      private void executePrivateCatch( object stateInfo )
      {
         try
         {
            ((prc_act_eliminacion_proyecto)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog("Design", e);
         }
      }

      void executePrivate( )
      {
         try
         {
            // Found flag: it stays 0 unless the SELECT returns a row, and it chooses which message
            // is shown.
            AV8enc = 0;
            /* Using cursor P00362 */
            pr_default.execute(0, new Object[] {AV10ProyId});
            // Status 101 means the cursor has no more rows, so an unknown ProyId skips the body
            // entirely.
            while ( (pr_default.getStatus(0) != 101) )
            {
               A16ProyId = P00362_A16ProyId[0];
               A21ProyEstReg = P00362_A21ProyEstReg[0];
               n21ProyEstReg = P00362_n21ProyEstReg[0];
               A21ProyEstReg = "E";
               // Clearing the null indicator makes setParameters bind the value "E" rather than
               // NULL.
               n21ProyEstReg = false;
               AV8enc = 1;
               /* Using cursor P00363 */
               pr_default.execute(1, new Object[] {n21ProyEstReg, A21ProyEstReg, A16ProyId});
               pr_default.close(1);
               // Marks ACMPROY10 as updated in the default data store's smart cache.
               dsDefault.SmartCacheProvider.SetUpdated("ACMPROY10") ;
               // Leaves after the first row, so at most one row is updated.
               if (true) break;
            }
            pr_default.close(0);
            if ( AV8enc == 1 )
            {
               // The project name is HTML-encoded because it is placed inside markup; a name such
               // as A<B becomes A&lt;B between the bold tags.
               AV12AActDes = "Se ha eliminado el proyecto <B>" + System.Net.WebUtility.HtmlEncode(AV11ProyNom) + "</B> [[warning]]";
               GX_msglist.addItem(AV12AActDes);
            }
            else
            {
               AV12AActDes = "No se ha encontrado el proyecto <B>" + System.Net.WebUtility.HtmlEncode(AV11ProyNom) + "</B> [[warning]]";
               GX_msglist.addItem(AV12AActDes);
            }
         }
         catch ( Exception e )
         {
            // A failure in the lookup or the update lands here; the exception message is encoded
            // as well, and execution continues to the audit step.
            AV9msgerror = e.Message;
            AV12AActDes = "Error al eliminar el proyecto:<B>" + System.Net.WebUtility.HtmlEncode(AV11ProyNom) + "</B>, " + System.Net.WebUtility.HtmlEncode(AV9msgerror) + " [[danger]]";
            GX_msglist.addItem(AV12AActDes);
         }
         // The audit step runs on all three paths (found, not found, failed) and takes the user
         // values from the web session.
         AV13AActUsu = AV14WEBSESSION.Get("SES_CODIGO_USUARIO");
         AV15AActUsuNom = AV14WEBSESSION.Get("SES_NOMBRE_USUARIO");
         // The audit is submitted rather than executed, so this procedure does not wait for it to
         // finish.
         new pract_guardar_auditoria(context ).executeSubmit( AV13AActUsu, AV15AActUsuNom, AV19Pgmname, AV20Pgmdesc, AV12AActDes) ;
         cleanup();
      }

      public override void cleanup( )
      {
         // Commits before the connections close; this also happens after the catch path.
         context.CommitDataStores( "prc_act_eliminacion_proyecto", pr_default);
         CloseOpenCursors();
         if ( IsMain )
         {
            context.CloseConnections();
         }
         // Reached on every run, whichever constructor created the instance.
         exitApplication();
      }

      protected void CloseOpenCursors( )
      {
      }

      public override void initialize( )
      {
         P00362_A16ProyId = new string[] {""} ;
         P00362_A21ProyEstReg = new string[] {""} ;
         P00362_n21ProyEstReg = new bool[] {false} ;
         A16ProyId = "";
         A21ProyEstReg = "";
         AV12AActDes = "";
         AV9msgerror = "";
         AV13AActUsu = "";
         AV14WEBSESSION = context.GetSession();
         AV15AActUsuNom = "";
         AV19Pgmname = "";
         AV20Pgmdesc = "";
         // Registers the P00362 arrays as the result buffers of cursor 0; cursor 1 is an update
         // and has an empty buffer list.
         pr_default = new DataStoreProvider(context, new GeneXus.Programs.prc_act_eliminacion_proyecto__default(),
            new Object[][] {
                new Object[] {
               P00362_A16ProyId, P00362_A21ProyEstReg, P00362_n21ProyEstReg
               }
               , new Object[] {
               }
            }
         );
         /* GeneXus formulas */
         AV20Pgmdesc = "prc_act_eliminacion_tarea Copy1";
         AV19Pgmname = "prc_act_eliminacion_proyecto";
         context.Gx_err = 0;
      }

      private short AV8enc ;
      private string AV19Pgmname ;
      private string AV20Pgmdesc ;
      private bool n21ProyEstReg ;
      private string AV10ProyId ;
      private string AV11ProyNom ;
      private string A16ProyId ;
      private string A21ProyEstReg ;
      private string AV12AActDes ;
      private string AV9msgerror ;
      private string AV13AActUsu ;
      private string AV15AActUsuNom ;
      private IGxSession AV14WEBSESSION ;
      private IGxDataStore dsAFPrivado ;
      private IGxDataStore dsDefault ;
      private IDataStoreProvider pr_default ;
      private string[] P00362_A16ProyId ;
      private string[] P00362_A21ProyEstReg ;
      private bool[] P00362_n21ProyEstReg ;
   }

   /// <summary>
   /// Holds the SQL, the parameter binding and the result mapping for the two cursors. The indices
   /// 0 and 1 that executePrivate passes refer to the order returned by getCursors.
   /// </summary>
   public class prc_act_eliminacion_proyecto__default : DataStoreHelperBase, IDataStoreHelper
   {
      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         return new Cursor[] {
          new ForEachCursor(def[0])
         ,new UpdateCursor(def[1])
       };
     }

     /// <summary>
     /// Static, so all instances share it; it is built once, on the first getCursors call.
     /// </summary>
     private static CursorDef[] def;
     private void cursorDefinitions( )
     {
       if ( def == null )
       {
          Object[] prmP00362;
          // ProyId is bound as NVarChar with length 20, and ProyEstReg with length 1.
          prmP00362 = new Object[] {
          new Object[] {"@AV10ProyId",SqlDbType.NVarChar,20,0}
          };
          Object[] prmP00363;
          prmP00363 = new Object[] {
          new Object[] {"@ProyEstReg",SqlDbType.NVarChar,1,0} ,
          new Object[] {"@ProyId",SqlDbType.NVarChar,20,0}
          };
          // The SELECT takes UPDLOCK, so the row stays locked until the UPDATE in the same
          // transaction is committed.
          def= new CursorDef[] {
              new CursorDef("P00362", "SELECT [ProyId], [ProyEstReg] FROM [ACMPROY10] WITH (UPDLOCK) WHERE [ProyId] = @AV10ProyId ORDER BY [ProyId] ",true, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP00362,1, GxCacheFrequency.OFF ,true,true )
             ,new CursorDef("P00363", "UPDATE [ACMPROY10] SET [ProyEstReg]=@ProyEstReg  WHERE [ProyId] = @ProyId", GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK,prmP00363)
          };
       }
    }

    public void getResults( int cursor ,
                            IFieldGetter rslt ,
                            Object[] buf )
    {
          switch ( cursor )
          {
                // Column 1 goes to the ProyId buffer and column 2 to ProyEstReg. The null state of
                // column 2 goes to the indicator buffer.
                case 0 :
                   ((string[]) buf[0])[0] = rslt.getVarchar(1);
                   ((string[]) buf[1])[0] = rslt.getVarchar(2);
                   ((bool[]) buf[2])[0] = rslt.wasNull(2);
                   return;
          }
    }

    public void setParameters( int cursor ,
                               IFieldSetter stmt ,
                               Object[] parms )
    {
          switch ( cursor )
          {
                case 0 :
                   stmt.SetParameter(1, (string)parms[0]);
                   return;
                case 1 :
                   // A true null flag binds NULL to the first parameter and ignores the value in
                   // parms[1].
                   if ( (bool)parms[0] )
                   {
                       stmt.setNull( 1 , SqlDbType.NVarChar );
                   }
                   else
                   {
                       stmt.SetParameter(1, (string)parms[1]);
                   }
                   stmt.SetParameter(2, (string)parms[2]);
                   return;
       }
    }

 }

}
