using System.Threading;
using Xunit.Runner.InProc.SystemConsole;

namespace EbenezerClientEditor.Tests
{
	// The entry point xunit would generate, with a pause before returning: its runner queues a
	// watchdog on the thread pool as it finishes, and Mono aborts if it shuts down while that work
	// item is starting.
	internal static class Program
	{
		public static int Main(string[] args)
		{
			int result = ConsoleRunner.Run(args).GetAwaiter().GetResult();
			Thread.Sleep(500);
			return result;
		}
	}
}
