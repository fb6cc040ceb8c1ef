// Stand-in for the outside runtime's data layer: SQLite stands in for SQL Server. Only the
// members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using GeneXus.Application;
using GeneXus.Cache;
using GeneXus.Data.NTier.ADO;
using Microsoft.Data.Sqlite;

namespace GeneXus.Cache
{
   public enum GxCacheFrequency
   {
      OFF
   }

   // Records the tables that changed; no cursor here caches.
   public class SmartCacheProvider
   {
      readonly HashSet<string> updated = new HashSet<string>();

      public void SetUpdated( string table )
      {
         lock (updated) updated.Add(table);
      }
   }
}

namespace GeneXus.Data
{
   public interface IGxDataStore
   {
      SmartCacheProvider SmartCacheProvider { get; }
   }

   [Flags]
   public enum GxErrorMask
   {
      GX_NOMASK = 0,
      GX_MASKLOOPLOCK = 1
   }

   public static class DataStoreUtil
   {
      const string Prefix = "GX_CONNECTION_";

      // The data store named N connects to the SQLite connection string in GX_CONNECTION_N.
      public static void LoadDataStores( IGxContext context )
      {
         foreach (DictionaryEntry variable in Environment.GetEnvironmentVariables())
         {
            var key = (string)variable.Key;
            if (key.StartsWith(Prefix))
               ((GxContext)context).DataStores[key.Substring(Prefix.Length)] = new GxDataStore((string)variable.Value);
         }
      }
   }
}

namespace GeneXus.Data.NTier
{
   public interface IDataStoreProvider
   {
      void execute( int cursor, object[] parms );
      int getStatus( int cursor );
      void close( int cursor );
   }

   public interface IDataStoreHelper
   {
      ICursor[] getCursors( );
      void getResults( int cursor, IFieldGetter rslt, object[] buf );
      void setParameters( int cursor, IFieldSetter stmt, object[] parms );
   }

   public interface IFieldGetter
   {
      string getVarchar( int column );
      bool wasNull( int column );
   }

   public interface IFieldSetter
   {
      void SetParameter( int position, object value );
      void setNull( int position, SqlDbType type );
   }

   public interface ICursor
   {
   }

   public class CursorDef
   {
      internal readonly string Sql;
      internal readonly object[] Parms;

      // The flags, row count and cache frequency of a select are not used here.
      public CursorDef( string name, string sql, bool flag1, GxErrorMask errorMask, bool flag2, IDataStoreHelper helper, object[] parms, int rows, GxCacheFrequency cacheFrequency, bool flag3, bool flag4 )
         : this(name, sql, errorMask, parms)
      {
      }

      public CursorDef( string name, string sql, GxErrorMask errorMask, object[] parms )
      {
         Sql = sql;
         Parms = parms;
      }
   }

   // A cursor reads its statement's results and takes its parameters, columns and positions from 1.
   public class Cursor : ICursor, IFieldGetter, IFieldSetter
   {
      internal readonly CursorDef Def;
      internal SqliteCommand Command;
      internal SqliteDataReader Reader;
      internal int Status;

      public Cursor( CursorDef def )
      {
         Def = def;
      }

      public string getVarchar( int column )
      {
         return wasNull(column) ? "" : Reader.GetString(column - 1);
      }

      public bool wasNull( int column )
      {
         return Reader.IsDBNull(column - 1);
      }

      public void SetParameter( int position, object value )
      {
         Command.Parameters[position - 1].Value = value;
      }

      public void setNull( int position, SqlDbType type )
      {
         Command.Parameters[position - 1].Value = DBNull.Value;
      }
   }

   public class ForEachCursor : Cursor
   {
      public ForEachCursor( CursorDef def ) : base(def)
      {
      }
   }

   public class UpdateCursor : Cursor
   {
      public UpdateCursor( CursorDef def ) : base(def)
      {
      }
   }

   // Runs the helper's cursors on the context's Default data store, inside its transaction.
   public class DataStoreProvider : IDataStoreProvider
   {
      readonly IGxContext context;
      readonly IDataStoreHelper helper;
      readonly object[][] buffers;
      readonly ICursor[] cursors;

      public DataStoreProvider( IGxContext context, IDataStoreHelper helper, object[][] buffers )
      {
         this.context = context;
         this.helper = helper;
         this.buffers = buffers;
         cursors = helper.getCursors();
      }

      public void execute( int cursor, object[] parms )
      {
         close(cursor);
         var store = context.GetDataStore("Default") as GxDataStore
            ?? throw new InvalidOperationException("No data store Default: set GX_CONNECTION_Default");
         var current = (Cursor)cursors[cursor];
         // SQLite has no table hints; its write transaction holds the lock instead.
         current.Command = store.Command(current.Def.Sql.Replace(" WITH (UPDLOCK)", ""));
         foreach (object[] parm in current.Def.Parms)
            current.Command.Parameters.Add(new SqliteParameter { ParameterName = (string)parm[0] });
         helper.setParameters(cursor, current, parms);
         current.Status = 0;
         if (current is ForEachCursor)
         {
            current.Reader = current.Command.ExecuteReader();
            if (current.Reader.Read())
               helper.getResults(cursor, current, buffers[cursor]);
            else
               current.Status = 101;
         }
         else
            current.Command.ExecuteNonQuery();
      }

      public int getStatus( int cursor )
      {
         return ((Cursor)cursors[cursor]).Status;
      }

      public void close( int cursor )
      {
         var current = (Cursor)cursors[cursor];
         current.Reader?.Dispose();
         current.Command?.Dispose();
         current.Reader = null;
         current.Command = null;
      }
   }
}

namespace GeneXus.Data.NTier.ADO
{
   public abstract class DataStoreHelperBase
   {
   }

   // A SQLite connection, opened on first use, with one transaction open until commit or close.
   public class GxDataStore : IGxDataStore
   {
      readonly string connectionString;
      SqliteConnection connection;
      SqliteTransaction transaction;

      public SmartCacheProvider SmartCacheProvider { get; } = new SmartCacheProvider();

      public GxDataStore( string connectionString )
      {
         this.connectionString = connectionString;
      }

      internal SqliteCommand Command( string sql )
      {
         if (connection == null)
         {
            connection = new SqliteConnection(connectionString);
            connection.Open();
         }
         transaction ??= connection.BeginTransaction();
         var command = connection.CreateCommand();
         command.Transaction = transaction;
         command.CommandText = sql;
         return command;
      }

      internal void Commit( )
      {
         transaction?.Commit();
         transaction = null;
      }

      internal void Close( )
      {
         transaction?.Dispose();
         connection?.Dispose();
         transaction = null;
         connection = null;
      }
   }
}
