// Stand-in for the web host, which is not rebuilt: it logs the user into the session, deletes a
// project and shows the messages.
using System;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Programs;

if (args.Length != 4)
{
   Console.Error.WriteLine("usage: dotnet run --project example -- <ProyId> <ProyNom> <user code> <user name>");
   return 2;
}
var context = new GxContext();
DataStoreUtil.LoadDataStores(context);
context.GetSession().Set("SES_CODIGO_USUARIO", args[2]);
context.GetSession().Set("SES_NOMBRE_USUARIO", args[3]);
new prc_act_eliminacion_proyecto(context).execute(args[0], args[1]);
foreach (var message in context.GX_msglist)
   Console.WriteLine(message);
context.CloseConnections();
return 0;
