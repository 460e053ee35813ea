// The host: `dotnet run --project host -- FILE [--frames N]` loads a stage file, runs its frames, prints the trace.
using System;
using System.IO;

public static class HostProgram
{
    public static int Main(string[] args)
    {
        string file = null;
        int frames = -1;
        // Each argument is taken as "--frames N", with N a whole number of zero or more, or as the
        // single file name. Anything else, including a second file name, a negative N or a missing
        // N, prints the usage line and returns 2.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--frames" && i + 1 < args.Length && int.TryParse(args[i + 1], out frames) && frames >= 0) i++;
            else if (file == null && !args[i].StartsWith("--")) file = args[i];
            else { Console.Error.WriteLine("usage: Host FILE [--frames N]"); return 2; }
        }
        if (file == null) { Console.Error.WriteLine("usage: Host FILE [--frames N]"); return 2; }
        // Output is buffered and flushed explicitly. The catch flushes the trace lines written so
        // far before the error goes to stderr, and the finally flushes on success.
        var output = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = false };
        try
        {
            var stage = Stage.Load(file);
            // When no --frames was given, frames is still -1, so the stage's own frame count is
            // used.
            stage.Run(frames >= 0 ? frames : stage.Frames, output);
            return 0;
        }
        catch (StageException e)
        {
            output.Flush();
            Console.Error.WriteLine("error: " + e.Message);
            return 1;
        }
        finally { output.Flush(); }
    }
}
