// Stands in for the MAUI platform (the host this machine lacks): starts the teacher's app and shows its screen as
// text after each change; reads commands from its input (see PlatformHost.Execute). The data folder is the first
// argument, else OBVOLIX_DATA, else ./run.
using MauiPlatform;

var output = Console.Out;
using var host = new PlatformHost(args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("OBVOLIX_DATA") ?? "run");
host.Changed += screen => output.WriteLine("----\n" + screen);
host.Start(Obvolix.MauiProgram.CreateMauiApp);
while (Console.ReadLine() is { } command && command.Trim() != "quit")
    if (host.Execute(command) is { } problem)
        output.WriteLine("! " + problem);
