// Example of the two libraries as a caller uses them: dotnet run --project example -- APPLICATION
using System;
using Licence_Check;
using VG_Util_Library;

string uid = GetUID.Get_Machine_UID();
Console.WriteLine("Machine uid: {0}", uid);
Console.WriteLine("Check_Licence: {0}", Validate_Licence.Check_Licence(uid));
Console.WriteLine("WeHaveConnection: {0}", Net_Util.WeHaveConnection());
Console.WriteLine("CheckNewInstallation({0}): {1}", args[0], Updates_Util.CheckNewInstallation(args[0]));
