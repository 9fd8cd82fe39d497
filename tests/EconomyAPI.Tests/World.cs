/*
 * Builds world files out of nested Values and Value elements, writes them to one fixed temporary
 * file and opens them through GameManager. It then gives the tests short ways to reach the player,
 * the economy subsystem and on-screen widgets, and to click and wait. All state lives in statics
 * and in that single file, so the assembly turns off parallel test runs. Console output is
 * captured per opening in Output, which tests search for printed messages.
 */
using System;
using System.IO;
using System.Linq;
using Engine.Input;
using Game;
using GameEntitySystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EconomyAPI.Tests
{
	// Opens worlds through the game stand-in's loader, as the example does, and reads what they print.
	public static class World
	{
		public static readonly string FilePath = Path.Combine(Path.GetTempPath(), "economy-test-world.xml");
		public static StringWriter Output;

		public static string Value(string name, string type, object value) => $"<Value Name=\"{name}\" Type=\"{type}\" Value=\"{value}\" />";

		public static string Values(string name, params string[] values) => $"<Values Name=\"{name}\">{string.Concat(values)}</Values>";

		/// <summary>
		/// The money value always comes first in MyUpdate, followed by any extra values.
		/// </summary>
		public static string Money(int money, params string[] more) => Values("MyUpdate", more.Prepend(Value("Money", "int", money)).ToArray());

		/// <summary>
		/// Slots((6, 2, 10)) becomes an Inventory block with Slots and a Slot6 holding Contents 2
		/// and Count 10.
		/// </summary>
		public static string Slots(params (int Slot, int Value, int Count)[] slots) => Values("Inventory", Values("Slots",
			slots.Select(s => Values("Slot" + s.Slot, Value("Contents", "int", s.Value), Value("Count", "int", s.Count))).ToArray()));

		public static string Level(float level) => Values("Player", Value("Level", "float", level));

		public static string Position(float x, float y, float z) => Values("Body", Value("Position", "Vector3", $"{x},{y},{z}"));

		/// <summary>
		/// The entity name joins the coordinates, so Creature(20, 64, 10) is named c206410.
		/// </summary>
		public static string Creature(float x, float y, float z) => Values("c" + x + y + z, Value("Template", "string", "Creature"), Position(x, y, z));

		// Writes the world file, opens it and runs one frame.
		public static Project Open(string subsystems, string player = "", string entities = "")
		{
			// The player is entity 0, made from the Player template; player adds values inside it,
			// and entities adds whole entities after it.
			File.WriteAllText(FilePath, Values("World", Values("Subsystems", subsystems),
				Values("Entities", Values("0", Value("Template", "string", "Player"), player), entities)));
			return Reopen();
		}

		public static Project Reopen()
		{
			// A fresh writer is made per opening, so Output holds only what this world printed.
			Output = new StringWriter();
			Console.SetOut(Output);
			Project project = GameManager.OpenWorld(FilePath);
			GameManager.Frame();
			return project;
		}

		public static ComponentPlayer Player => GameManager.Player;

		public static MyUpdate Economy => GameManager.Project.FindSubsystem<MyUpdate>(true);

		public static ComponentMoney Money() => Player.Entity.FindComponent<ComponentMoney>(true);

		/// <summary>
		/// Searches each screen root in turn without throwing and returns the first widget found;
		/// if no root has it, First throws InvalidOperationException.
		/// </summary>
		public static T Find<T>(string name) where T : Widget => GameManager.ScreenRoots().Select(r => r.Children.Find<T>(name, false)).First(w => w != null);

		/// <summary>
		/// The name is the assertion message, so a failed click names its widget.
		/// </summary>
		public static void Click(string name) => Assert.True(Pointer.Click(name), name);

		public static void Wait(float seconds)
		{
			// Runs one frame per 0.05 seconds of the requested time, so Wait(45) runs about 900
			// frames.
			for (float t = 0; t < seconds; t += 0.05f)
			{
				GameManager.Frame();
			}
		}
	}
}
