// Stand-in for the phone's launcher: starts the Android head's MainLauncher activity, prints the
// screen and passes each line of standard input to it. PELMEZO_API_URL, when set, is the REST
// server's address; DataSave writes into the MyDocuments folder (XDG_DOCUMENTS_DIR).
using System;
using System.IO;
using System.Reflection;
using Stubs;

var url = Environment.GetEnvironmentVariable("PELMEZO_API_URL");
if (!string.IsNullOrEmpty(url))
	PelmeZo.API.base_url = url;
Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify));

Console.Write(Phone.Start(Assembly.Load("PelmeZo.Droid")));
string line;
while (!Screen.Closed && (line = Console.ReadLine()) != null)
	Console.Write(Phone.Send(line));
Phone.Stop();
