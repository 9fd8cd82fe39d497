// A plain stand-in of the game's content, blocks and world loop: not the game's own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Engine;
using Engine.Graphics;
using Engine.Media;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	public enum UpdateOrder
	{
		Default
	}

	public interface IUpdateable
	{
		UpdateOrder UpdateOrder { get; }

		void Update(float dt);
	}

	public class Random
	{
		readonly System.Random m_random = new System.Random();

		public float Float(float from, float to) => from + (float)m_random.NextDouble() * (to - from);
	}

	// Reads NAME.xml, NAME.txt or NAME.png under the Content folder, keeping each until it is disposed.
	public static class ContentManager
	{
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Content");
		static readonly Dictionary<string, object> m_items = new Dictionary<string, object>();

		public static T Get<T>(string name)
		{
			lock (m_items)
			{
				if (!m_items.TryGetValue(name, out object item))
				{
					string path = Path.Combine(Root, name);
					m_items[name] = item = typeof(T) == typeof(XElement) ? XElement.Load(path + ".xml")
						: typeof(T) == typeof(string) ? File.ReadAllText(path + ".txt")
						: typeof(T) == typeof(Texture2D) ? new Texture2D(Image.Load(new MemoryStream(File.ReadAllBytes(path + ".png"))))
						: throw new NotSupportedException(typeof(T).Name);
				}
				return (T)item;
			}
		}

		public static void Dispose(string name)
		{
			lock (m_items)
			{
				m_items.Remove(name);
			}
		}
	}

	public static class Terrain
	{
		public static int ExtractContents(int value) => value & 0x3FF;

		public static int ExtractLight(int value) => (value >> 10) & 0xF;

		public static int ExtractData(int value) => value >> 14;

		public static int MakeBlockValue(int contents, int light, int data) => (contents & 0x3FF) | (light & 0xF) << 10 | data << 14;
	}

	public class Block
	{
		public int BlockIndex;
		public int MaxStacking;
		public string DefaultCategory;
		public int[] CreativeData;

		public IEnumerable<int> GetCreativeValues() => CreativeData.Select(data => Terrain.MakeBlockValue(BlockIndex, 0, data));
	}

	// The block table Blocks.txt: "contents MaxStacking category [data...]"; the row "*" gives every contents not listed before it.
	public static class BlocksManager
	{
		public static Block[] Blocks = new Block[1024];
		public static List<string> Categories = new List<string>();

		static BlocksManager()
		{
			string[][] rows = ContentManager.Get<string>("Blocks").Split('\n').Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries))
				.Where(r => r.Length >= 3 && !r[0].StartsWith("#")).ToArray();
			foreach (string[] row in rows)
			{
				foreach (int i in row[0] == "*" ? Enumerable.Range(0, Blocks.Length).Where(i => Blocks[i] == null) : new[] { int.Parse(row[0]) })
				{
					Blocks[i] = new Block { BlockIndex = i, MaxStacking = int.Parse(row[1]), DefaultCategory = row[2], CreativeData = row.Length > 3 ? row.Skip(3).Select(int.Parse).ToArray() : new[] { 0 } };
				}
				if (!Categories.Contains(row[2]))
				{
					Categories.Add(row[2]);
				}
			}
		}
	}

	public static class LanguageControl
	{
		// No translations: the key is the text.
		public static string Get(string className, string key) => key;
	}

	public record Subtexture(Texture2D Texture, Vector2 TopLeft, Vector2 BottomRight);

	public static class TextureAtlasManager
	{
		public static Dictionary<string, Subtexture> Subtextures = new Dictionary<string, Subtexture>();

		// Each line of the atlas: "Name x y width height" in pixels of the texture.
		public static void LoadTextureAtlas(Texture2D texture, string atlasDefinition, string prefix)
		{
			foreach (string[] r in atlasDefinition.Split('\n').Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(r => r.Length == 5))
			{
				float x = float.Parse(r[1]), y = float.Parse(r[2]);
				Subtextures[prefix + r[0]] = new Subtexture(texture, new Vector2(x / texture.Width, y / texture.Height),
					new Vector2((x + float.Parse(r[3])) / texture.Width, (y + float.Parse(r[4])) / texture.Height));
			}
		}
	}

	// The game's part: opens a world with the game's and the mods' templates, runs frames, saves it.
	public static class GameManager
	{
		public static Project Project;
		static string m_worldPath;

		public static Project OpenWorld(string worldPath)
		{
			m_worldPath = worldPath;
			DialogsManager.Dialogs.Clear();
			List<string> files = Directory.GetFiles(ContentManager.Root, "*.xdb").OrderBy(f => Path.GetFileName(f) != "Database.xdb").ThenBy(f => f).ToList();
			foreach (string file in files.Skip(1))
			{
				Assembly.Load(Path.GetFileNameWithoutExtension(file));
			}
			XElement world = File.Exists(worldPath) ? XElement.Load(worldPath)
				: XElement.Parse("<Values><Values Name=\"Entities\"><Values Name=\"0\"><Value Name=\"Template\" Type=\"string\" Value=\"Player\" /></Values></Values></Values>");
			return Project = new Project(new GameDatabase(files.Select(XElement.Load)), ValuesDictionary.Load(world));
		}

		public static void SaveWorld()
		{
			Project.Save().Save("World").Save(m_worldPath);
		}

		public static ComponentPlayer Player => Project.Entities.Select(e => e.FindComponent<ComponentPlayer>()).First(p => p != null);

		// What is on screen, the top dialog first, then the modal panel, then the HUD.
		public static List<ContainerWidget> ScreenRoots()
		{
			List<ContainerWidget> roots = Enumerable.Reverse(DialogsManager.Dialogs).Cast<ContainerWidget>().ToList();
			if (Player.ComponentGui.ModalPanelWidget is ContainerWidget modal)
			{
				roots.Add(modal);
			}
			roots.Add(Player.GameWidget);
			return roots;
		}

		public static IEnumerable<Widget> ScreenWidgets() => ScreenRoots().SelectMany(Walk);

		static IEnumerable<Widget> Walk(Widget widget) => new[] { widget }.Concat(widget is ContainerWidget c ? c.Children.SelectMany(Walk) : Enumerable.Empty<Widget>());

		public static void Frame(float dt = 0.05f)
		{
			Project.FindSubsystem<SubsystemTime>(true).GameTime += dt;
			Project.FindSubsystem<SubsystemGameInfo>(true).TotalElapsedGameTimeDelta = dt;
			// Subsystems update before components, in list order, and UpdateOrder is never
			// consulted. The game sorts its updateables by that order.
			foreach (IUpdateable updateable in Project.Subsystems.Values.OfType<IUpdateable>().Concat(Project.Entities.SelectMany(e => e.Components.Values).OfType<IUpdateable>()).ToList())
			{
				updateable.Update(dt);
			}
			// Each widget on screen updates once, also one that an update of this frame put there.
			HashSet<Widget> updated = new HashSet<Widget>();
			for (List<Widget> widgets; (widgets = ScreenWidgets().Where(updated.Add).ToList()).Count > 0;)
			{
				widgets.ForEach(w => w.Update());
			}
		}
	}
}
