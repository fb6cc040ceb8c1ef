/*
 * Records an audit entry by passing five strings to the class apract_guardar_auditoria, which
 * ClassLoader loads by name. The call runs on the calling thread through execute, or on a
 * thread-pool worker through executeSubmit. Both paths store the arguments in the AV fields and
 * call initialize, then run executePrivate, which makes the call and then runs cleanup. The
 * constructor that created the instance decides whether cleanup closes the context's connections.
 */
using GeneXus.Application;
using GeneXus.Cache;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using GeneXus.Mail;
using GeneXus.Printer;
using GeneXus.Search;
using GeneXus.Resources;
using GeneXus.Reorg;
using GeneXus.XML;
using GeneXus.Utils;
using GeneXus.Metadata;
using System;
using System.Threading;
using GeneXus.Programs;
namespace GeneXus.Programs {
   public class pract_guardar_auditoria : GXProcedure
   {
      /// <summary>
      /// Standalone use: builds and owns a fresh context with its data stores loaded, so IsMain is
      /// true and cleanup closes its connections.
      /// </summary>
      public pract_guardar_auditoria( )
      {
         context = new GxContext( ) ;
         DataStoreUtil.LoadDataStores( context);
         dsAFPrivado = context.GetDataStore("AFPrivado");
         dsDefault = context.GetDataStore("Default");
         IsMain = true;
      }

      /// <summary>
      /// Nested use: shares the caller's context and sets IsMain false, so cleanup leaves the
      /// caller's connections open.
      /// </summary>
      public pract_guardar_auditoria( IGxContext context )
      {
         this.context = context;
         IsMain = false;
         dsAFPrivado = context.GetDataStore("AFPrivado");
         dsDefault = context.GetDataStore("Default");
      }

      public void release( )
      {
      }

      /// <summary>
      /// Runs synchronously; the fields are assigned before initialize and executePrivate because
      /// executePrivate reads them.
      /// </summary>
      public void execute( string aP0_AActUsu ,
                           string aP1_AActUsuNom ,
                           string aP2_AActPgmNom ,
                           string aP3_AActPgmDes ,
                           string aP4_AActDes )
      {
         this.AV2AActUsu = aP0_AActUsu;
         this.AV3AActUsuNom = aP1_AActUsuNom;
         this.AV4AActPgmNom = aP2_AActPgmNom;
         this.AV5AActPgmDes = aP3_AActPgmDes;
         this.AV6AActDes = aP4_AActDes;
         initialize();
         executePrivate();
      }

      /// <summary>
      /// Returns at once. A separate instance, with its own context, receives copies of the
      /// arguments and the caller's submit configuration, then runs on a thread-pool thread.
      /// </summary>
      public void executeSubmit( string aP0_AActUsu ,
                                 string aP1_AActUsuNom ,
                                 string aP2_AActPgmNom ,
                                 string aP3_AActPgmDes ,
                                 string aP4_AActDes )
      {
         pract_guardar_auditoria objpract_guardar_auditoria;
         objpract_guardar_auditoria = new pract_guardar_auditoria();
         objpract_guardar_auditoria.AV2AActUsu = aP0_AActUsu;
         objpract_guardar_auditoria.AV3AActUsuNom = aP1_AActUsuNom;
         objpract_guardar_auditoria.AV4AActPgmNom = aP2_AActPgmNom;
         objpract_guardar_auditoria.AV5AActPgmDes = aP3_AActPgmDes;
         objpract_guardar_auditoria.AV6AActDes = aP4_AActDes;
         objpract_guardar_auditoria.context.SetSubmitInitialConfig(context);
         objpract_guardar_auditoria.initialize();
         ThreadPool.QueueUserWorkItem(PropagateCulture(new WaitCallback (executePrivateCatch)), objpract_guardar_auditoria);
      }

      /// <summary>
      /// Entry point on the worker thread. The exception is logged and not rethrown, because no
      /// caller is waiting to catch it and a rethrow there would end the process.
      /// </summary>
      private void executePrivateCatch( object stateInfo )
      {
         try
         {
            ((pract_guardar_auditoria)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog("Design", e);
         }
      }

      void executePrivate( )
      {
         // The values are passed positionally, in the same order execute received them.
         args = new Object[] {AV2AActUsu,AV3AActUsuNom,AV4AActPgmNom,AV5AActPgmDes,AV6AActDes} ;
         // This instance's context is given as the constructor argument of the loaded class, and
         // the array becomes the arguments of its execute method.
         ClassLoader.Execute("apract_guardar_auditoria","GeneXus.Programs","apract_guardar_auditoria", new Object[] {context }, "execute", args);
         cleanup();
      }

      public override void cleanup( )
      {
         CloseOpenCursors();
         // Only an instance that created its own context closes the connections.
         if ( IsMain )
         {
            context.CloseConnections();
         }
      }

      protected void CloseOpenCursors( )
      {
      }

      public override void initialize( )
      {
         context.Gx_err = 0;
      }

      private string AV2AActUsu ;
      private string AV3AActUsuNom ;
      private string AV4AActPgmNom ;
      private string AV5AActPgmDes ;
      private string AV6AActDes ;
      private IGxDataStore dsAFPrivado ;
      private IGxDataStore dsDefault ;
      private Object[] args ;
   }

}
