// Stand-in for the Unity player's start: `dotnet run --project stubs/Player`, then type commands (see GamePlayer).
using System;

namespace CaptainRevolution.Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var player = new GamePlayer();
			string problem;
			try
			{
				problem = player.Start();
			}
			catch (Exception e)
			{
				problem = e.Message;
			}
			if (problem != null)
				Console.WriteLine(problem);
			else
				Console.WriteLine("Captain Revolution is running. Commands: screen [PATH], tap PATH, drag PATH DX DY, back, wait SECONDS, quit");
			string line;
			while (!player.Quit && (line = Console.ReadLine()) != null)
			{
				try
				{
					Console.WriteLine(player.Execute(line));
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
				}
			}
			player.End();
			return 0;
		}
	}
}
