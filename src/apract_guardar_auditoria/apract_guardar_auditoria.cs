/*
 * Inserts one audit entry, given as five strings, into table AACT and then commits it. execute
 * copies the arguments into fields. initialize builds a DataStoreProvider over the __default
 * helper. executePrivate runs cursor 0 with the five values, closes that cursor and calls cleanup,
 * which asks the context to commit its data stores under this program's name. The helper defines
 * that cursor once, as a parameterized INSERT, and setParameters binds the five values in argument
 * order to positions 1 to 5.
 */
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
using GeneXus.Procedure;
using System;
using System.Data;
namespace GeneXus.Programs {
   /// <summary>
   /// The audit program that pract_guardar_auditoria loads by name. It saves one audit entry as
   /// a row of AACT.
   /// </summary>
   public class apract_guardar_auditoria : GXProcedure
   {
      public apract_guardar_auditoria( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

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
         // initialize must run before executePrivate because it creates pr_default, which
         // executePrivate uses at once; without it pr_default would still be null.
         initialize();
         executePrivate();
      }

      void executePrivate( )
      {
         /* Using cursor P00012 */
         pr_default.execute(0, new Object[] {AV2AActUsu, AV3AActUsuNom, AV4AActPgmNom, AV5AActPgmDes, AV6AActDes});
         // Closing the cursor releases its statement before cleanup commits.
         pr_default.close(0);
         cleanup();
      }

      public override void cleanup( )
      {
         context.CommitDataStores( "apract_guardar_auditoria", pr_default);
      }

      public override void initialize( )
      {
         // The one empty buffer belongs to cursor 0; an insert returns no row, so nothing is ever
         // read into it and getResults can stay empty.
         pr_default = new DataStoreProvider(context, new GeneXus.Programs.apract_guardar_auditoria__default(),
            new Object[][] {
                new Object[] {
               }
            }
         );
         // Clears an error code that an earlier program may have left on the shared context.
         context.Gx_err = 0;
      }

      private string AV2AActUsu ;
      private string AV3AActUsuNom ;
      private string AV4AActPgmNom ;
      private string AV5AActPgmDes ;
      private string AV6AActDes ;
      private IDataStoreProvider pr_default ;
   }

   public class apract_guardar_auditoria__default : DataStoreHelperBase, IDataStoreHelper
   {
      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         // The array holds one UpdateCursor, so 0 is the only cursor number this helper serves.
         return new Cursor[] {
          new UpdateCursor(def[0])
       };
     }

     private static CursorDef[] def;
     private void cursorDefinitions( )
     {
       // def is static, so the first getCursors call of any instance builds the definitions and
       // every later instance reuses them.
       if ( def == null )
       {
          Object[] prmP00012;
          // Each value is an NVARCHAR without a length, as in src/schema.sql.
          prmP00012 = new Object[] {
          new Object[] {"@AActUsu",SqlDbType.NVarChar,0,0} ,
          new Object[] {"@AActUsuNom",SqlDbType.NVarChar,0,0} ,
          new Object[] {"@AActPgmNom",SqlDbType.NVarChar,0,0} ,
          new Object[] {"@AActPgmDes",SqlDbType.NVarChar,0,0} ,
          new Object[] {"@AActDes",SqlDbType.NVarChar,0,0}
          };
          // The parameter names in the SQL match those in prmP00012, and setParameters fills them
          // by position in that same order.
          def= new CursorDef[] {
              new CursorDef("P00012", "INSERT INTO [AACT]([AActUsu], [AActUsuNom], [AActPgmNom], [AActPgmDes], [AActDes]) VALUES(@AActUsu, @AActUsuNom, @AActPgmNom, @AActPgmDes, @AActDes)", GxErrorMask.GX_NOMASK,prmP00012)
          };
       }
    }

    public void getResults( int cursor ,
                            IFieldGetter rslt ,
                            Object[] buf )
    {
    }

    public void setParameters( int cursor ,
                               IFieldSetter stmt ,
                               Object[] parms )
    {
          switch ( cursor )
          {
                case 0 :
                   // parms is the array from executePrivate, so position 1 gets the user code, 2
                   // the user name, 3 the program name, 4 the program description and 5 the text.
                   stmt.SetParameter(1, (string)parms[0]);
                   stmt.SetParameter(2, (string)parms[1]);
                   stmt.SetParameter(3, (string)parms[2]);
                   stmt.SetParameter(4, (string)parms[3]);
                   stmt.SetParameter(5, (string)parms[4]);
                   return;
       }
    }

 }

}
