// Stand-in for the iTunes program: a process named iTunes that plays the track given on its command
// line (artist, title, file path) until it ends, by writing it to iTunes.txt in the temp folder, where
// the iTunesLib stand-in reads it.
using System.Runtime.InteropServices;

if (args.Length != 3)
{
    Console.Error.WriteLine("usage: iTunes ARTIST TITLE FILE");
    return 1;
}

string playing = Path.Combine(Path.GetTempPath(), "iTunes.txt");
File.WriteAllLines(playing, args);
Console.WriteLine("iTunes plays {0} - {1}; Ctrl+C stops it.", args[0], args[1]);

using ManualResetEventSlim stopped = new ManualResetEventSlim();
Action<PosixSignalContext> stop = context => { context.Cancel = true; stopped.Set(); };
using PosixSignalRegistration interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, stop);
using PosixSignalRegistration terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, stop);
stopped.Wait();
File.Delete(playing);
return 0;
