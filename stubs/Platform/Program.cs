// Start of the platform stand-in: shows the app on the console, one typed line an entry, until input ends.
using System;
using LanveRen.Stubs;

ConsolePlatform.Start(() => new LanveRen.App());
string line;
while ((line = Console.ReadLine()) != null)
    ConsolePlatform.Input(line);
