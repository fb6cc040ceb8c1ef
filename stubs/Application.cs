// Stand-in for the outside runtime: the context, session, procedure base, utilities and class
// loader that src/ calls, with only the members it calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
using GeneXus.Http;
using GeneXus.Utils;

namespace GeneXus.Application
{
   public interface IGxContext
   {
      short Gx_err { get; set; }
      MessageList GX_msglist { get; }
      IGxDataStore GetDataStore( string name );
      void SetDefaultTheme( string name );
      void SetSubmitInitialConfig( IGxContext caller );
      IGxSession GetSession( );
      void CommitDataStores( string name, IDataStoreProvider provider );
      void CloseConnections( );
   }

   public class GxContext : IGxContext
   {
      internal readonly Dictionary<string, GxDataStore> DataStores = new Dictionary<string, GxDataStore>();
      readonly GxSession session = new GxSession();
      int submitted;

      public short Gx_err { get; set; }
      public MessageList GX_msglist { get; } = new MessageList();

      public IGxDataStore GetDataStore( string name )
      {
         return DataStores.GetValueOrDefault(name);
      }

      // There are no pages here to theme.
      public void SetDefaultTheme( string name )
      {
      }

      public void SetSubmitInitialConfig( IGxContext caller )
      {
         foreach (var entry in ((GxSession)caller.GetSession()).Values)
            session.Set(entry.Key, entry.Value);
      }

      public IGxSession GetSession( )
      {
         return session;
      }

      public void CommitDataStores( string name, IDataStoreProvider provider )
      {
         foreach (var store in DataStores.Values)
            store.Commit();
      }

      public void CloseConnections( )
      {
         foreach (var store in DataStores.Values)
            store.Close();
      }

      internal void Submitted( )
      {
         lock (this) submitted++;
      }

      internal void Finished( )
      {
         lock (this)
         {
            submitted--;
            Monitor.PulseAll(this);
         }
      }

      internal void WaitSubmitted( )
      {
         lock (this)
            while (submitted > 0) Monitor.Wait(this);
      }
   }
}

namespace GeneXus.Http
{
   public interface IGxSession
   {
      string Get( string key );
      void Set( string key, string value );
   }

   public class GxSession : IGxSession
   {
      internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

      public string Get( string key )
      {
         return Values.GetValueOrDefault(key, "");
      }

      public void Set( string key, string value )
      {
         Values[key] = value;
      }
   }
}

namespace GeneXus.Procedure
{
   using GeneXus.Application;

   public abstract class GXProcedure
   {
      public IGxContext context;
      public bool IsMain;

      public MessageList GX_msglist => context.GX_msglist;

      public virtual void cleanup( )
      {
      }

      public virtual void initialize( )
      {
      }

      // The returned callback runs under the queuing thread's cultures; until it returns, it
      // counts as work submitted from this procedure's context.
      public WaitCallback PropagateCulture( WaitCallback callback )
      {
         var culture = CultureInfo.CurrentCulture;
         var uiCulture = CultureInfo.CurrentUICulture;
         var submitter = (GxContext)context;
         submitter.Submitted();
         return state =>
         {
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = uiCulture;
            try
            {
               callback(state);
            }
            finally
            {
               submitter.Finished();
            }
         };
      }

      // Ends the procedure once the work submitted from its context has finished.
      public void exitApplication( )
      {
         ((GxContext)context).WaitSubmitted();
      }
   }
}

namespace GeneXus.Utils
{
   public class MessageList : List<string>
   {
      public void addItem( string text )
      {
         lock (this) Add(text);
      }
   }

   public static class GXUtil
   {
      public static void SaveToEventLog( string source, Exception e )
      {
         Console.Error.WriteLine(source + ": " + e);
      }
   }
}

namespace GeneXus.Metadata
{
   public static class ClassLoader
   {
      public static void Execute( string assembly, string ns, string className, object[] constructorArgs, string method, object[] args )
      {
         var type = Assembly.Load(assembly).GetType(ns + "." + className, true);
         var instance = Activator.CreateInstance(type, constructorArgs);
         type.GetMethod(method).Invoke(instance, args);
      }
   }
}
