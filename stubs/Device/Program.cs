// The host runner's console: Device APP.dll [--data DIR] [--activity NAME] [--extra KEY=VALUE]... [--dialog NAME]
// prints the first screen (with the named dialog fragment shown over the activity), then reads one action a
// line from stdin (tap ID|TEXT, type ID TEXT, back, menu ITEM|home, refresh [ID], network on|off, drag ID|TEXT POSITION,
// screen,
// quit) and prints the screen after each.
using System;
using System.Collections.Generic;

namespace Device
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string app = null, data = null, activity = null, dialog = null;
			var extras = new Dictionary<string, string>();
			for (int i = 0; i < args.Length; i++)
			{
				var value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i])
				{
					case "--data": data = value; i++; break;
					case "--activity": activity = value; i++; break;
					case "--dialog": dialog = value; i++; break;
					case "--extra":
						var pair = (value ?? "").Split(new[] { '=' }, 2);
						extras[pair[0]] = pair.Length > 1 ? pair[1] : "";
						i++;
						break;
					default: app = args[i]; break;
				}
			}
			if (app == null)
			{
				Console.Error.WriteLine("usage: Device APP.dll [--data DIR] [--activity NAME] [--extra KEY=VALUE]... [--dialog NAME]");
				return 2;
			}
			using (var host = new Host(app, data))
			{
				var screen = host.Start(activity, extras);
				Console.WriteLine(dialog == null ? screen : host.ShowDialog(dialog));
				string line;
				while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
				{
					Console.WriteLine("> " + line.Trim());
					Console.WriteLine(host.Do(line));
				}
			}
			return 0;
		}
	}
}
