/*
 * Deletes files and directories in the background and keeps retrying any that fail. AddFile and
 * AddDirectory enqueue a path under a shared lock and rearm a one-shot 100 ms timer. Each tick
 * handles one path and rearms the timer while work remains. Files go first, so directories are
 * reached only once the file queue is empty. A path whose delete throws goes back to the end of
 * its queue and is tried again on a later tick.
 */
using System.IO;
using System.Collections;
using System.Threading;

namespace DevExpress.ZenmeRix.Testing
{
	internal sealed class FileCleanUpHelper
	{
		private FileCleanUpHelper() { }

		/// <summary>
		/// Created stopped, with infinite due time and period, so only the Change calls below start
		/// it, and each start fires once.
		/// </summary>
		private static Timer g_Timer = new Timer(new TimerCallback(TimerTick), null, Timeout.Infinite, Timeout.Infinite);

		private static Queue g_Files = new Queue();
		private static Queue g_Directories = new Queue();
		private static object g_Lock = new object();

		private static void CleanUpNextFile()
		{
			string filePath = (string)g_Files.Dequeue();
			try
			{
				File.Delete(filePath);
			}
			catch
			{
				g_Files.Enqueue(filePath);
			}
		}

		private static void CleanUpNextDirectory()
		{
			string directoryPath = (string)g_Directories.Dequeue();
			try
			{
				Directory.Delete(directoryPath, true);
			}
			catch
			{
				g_Directories.Enqueue(directoryPath);
			}
		}

		private static bool CleanUpNext()
		{
			lock (g_Lock)
			{
				if (g_Files.Count > 0)
				{
					CleanUpNextFile();
					return true;
				}
				else if (g_Directories.Count > 0)
				{
					CleanUpNextDirectory();
					return true;
				}

				return false;
			}
		}

		private static void TimerTick(object state)
		{
			// Stops the timer before doing any work. It is rearmed only when an item was handled,
			// so an empty queue leaves it idle until the next Add call.
			g_Timer.Change(Timeout.Infinite, Timeout.Infinite);

			if (CleanUpNext())
			{
				// There's more, so let's restart the timer
				g_Timer.Change(100, Timeout.Infinite);
			}
		}

		public static void AddFile(string filePath)
		{
			// This can be called from any thread.
			lock (g_Lock)
			{
				// Resetting the 100 ms delay on every add pushes the next tick back, so a burst of
				// adds is handled after the last one.
				g_Timer.Change(Timeout.Infinite, Timeout.Infinite);
				g_Files.Enqueue(filePath);
				g_Timer.Change(100, Timeout.Infinite);
			}
		}

		public static void AddDirectory(string directoryPath)
		{
			// This can be called from any thread.
			lock (g_Lock)
			{
				g_Timer.Change(Timeout.Infinite, Timeout.Infinite);
				g_Directories.Enqueue(directoryPath);
				g_Timer.Change(100, Timeout.Infinite);
			}
		}
	}
}
