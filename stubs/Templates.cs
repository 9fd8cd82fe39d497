// A plain stand-in of the game's template database and values: not the game's own code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Engine;

namespace TemplatesDatabase
{
	public class DatabaseObjectType
	{
		public string Name;
	}

	public class DatabaseObject
	{
		public string Name;
		public DatabaseObjectType Type;
		public List<XElement> Elements = new List<XElement>();
	}

	public class Database
	{
		public List<DatabaseObject> DatabaseObjects = new List<DatabaseObject>();

		public DatabaseObject FindDatabaseObject(string name, DatabaseObjectType type, bool throwIfNotFound)
		{
			DatabaseObject result = DatabaseObjects.Find(o => o.Name == name && o.Type == type);
			if (result == null && throwIfNotFound)
			{
				throw new InvalidOperationException($"Database object \"{name}\" of type {type.Name} not found.");
			}
			return result;
		}
	}

	// Values by name, in the order that they were set; a value may be another ValuesDictionary.
	public class ValuesDictionary : IEnumerable<KeyValuePair<string, object>>
	{
		readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

		public DatabaseObject DatabaseObject { get; private set; }

		public T GetValue<T>(string name) => (T)m_values[name];

		public T GetValue<T>(string name, T defaultValue) => m_values.TryGetValue(name, out object value) ? (T)value : defaultValue;

		public void SetValue<T>(string name, T value) => m_values[name] = value;

		public void PopulateFromDatabaseObject(DatabaseObject databaseObject)
		{
			DatabaseObject = databaseObject;
			foreach (XElement element in databaseObject.Elements)
			{
				SetValue(element.Attribute("Name").Value, Load(element));
			}
		}

		// Sets every value of the other dictionary here, merging the dictionaries that both hold.
		public void Merge(ValuesDictionary other)
		{
			foreach (KeyValuePair<string, object> pair in other)
			{
				if (pair.Value is ValuesDictionary values && GetValue<object>(pair.Key, null) is ValuesDictionary own)
				{
					own.Merge(values);
				}
				else
				{
					m_values[pair.Key] = pair.Value;
				}
			}
		}

		// <Values Name="..."> holds <Value Name="..." Type="int" Value="..."/> and nested <Values>.
		public static ValuesDictionary Load(XElement node)
		{
			ValuesDictionary result = new ValuesDictionary();
			foreach (XElement element in node.Elements())
			{
				string name = element.Attribute("Name").Value;
				if (element.Name == "Values")
				{
					result.SetValue(name, Load(element));
				}
				else
				{
					result.SetValue(name, Parse(element.Attribute("Type").Value, element.Attribute("Value").Value));
				}
			}
			return result;
		}

		public XElement Save(string name)
		{
			XElement node = new XElement("Values", new XAttribute("Name", name));
			foreach (KeyValuePair<string, object> pair in this)
			{
				node.Add(pair.Value is ValuesDictionary values ? values.Save(pair.Key) : new XElement("Value",
					new XAttribute("Name", pair.Key), new XAttribute("Type", TypeName(pair.Value)), new XAttribute("Value", Format(pair.Value))));
			}
			return node;
		}

		static object Parse(string type, string text)
		{
			float[] v = type.StartsWith("Vector") ? text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray() : null;
			int[] p = type.StartsWith("Point") ? text.Split(',').Select(int.Parse).ToArray() : null;
			// Only these seven type names parse in this stub, and any other type throws
			// FormatException. The game's values also accept further types such as Vector2, Point2
			// and Color.
			return type switch
			{
				"int" => int.Parse(text, CultureInfo.InvariantCulture),
				"float" => float.Parse(text, CultureInfo.InvariantCulture),
				"double" => double.Parse(text, CultureInfo.InvariantCulture),
				"bool" => bool.Parse(text),
				"string" => text,
				"Vector3" => new Vector3(v[0], v[1], v[2]),
				"Point3" => new Point3(p[0], p[1], p[2]),
				_ => throw new FormatException($"Unknown value type {type}."),
			};
		}

		static string TypeName(object value) => value switch
		{
			int => "int",
			float => "float",
			double => "double",
			bool => "bool",
			string => "string",
			_ => value.GetType().Name,
		};

		static string Format(object value) => value switch
		{
			Vector3 v => FormattableString.Invariant($"{v.X},{v.Y},{v.Z}"),
			Point3 p => $"{p.X},{p.Y},{p.Z}",
			bool b => b ? "true" : "false",
			_ => Convert.ToString(value, CultureInfo.InvariantCulture),
		};

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => m_values.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
