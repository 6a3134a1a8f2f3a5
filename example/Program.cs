// Runs a scene named by the command-line nicknames for two frames and prints its report.
Console.WriteLine(new Scene(args).Run(2));
