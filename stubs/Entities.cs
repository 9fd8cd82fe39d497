// A plain stand-in of the game's entity system: not the game's own code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using TemplatesDatabase;

namespace GameEntitySystem
{
	/// <summary>
	/// Both maps are empty classes here, whereas the game's maps translate between saved entity ids
	/// and entities. Components in this stub never use them.
	/// </summary>
	public class IdToEntityMap
	{
	}

	public class EntityToIdMap
	{
	}

	// The templates of the game and of its mods; objects of the same type and name are merged.
	public class GameDatabase
	{
		public Database Database = new Database();
		public DatabaseObjectType ProjectTemplateType = new DatabaseObjectType { Name = "ProjectTemplate" };
		public DatabaseObjectType EntityTemplateType = new DatabaseObjectType { Name = "EntityTemplate" };

		public GameDatabase(IEnumerable<XElement> files)
		{
			foreach (XElement element in files.SelectMany(f => f.Elements()))
			{
				DatabaseObjectType type = element.Name == "ProjectTemplate" ? ProjectTemplateType : EntityTemplateType;
				string name = element.Attribute("Name").Value;
				DatabaseObject databaseObject = Database.FindDatabaseObject(name, type, false);
				if (databaseObject == null)
				{
					databaseObject = new DatabaseObject { Name = name, Type = type };
					Database.DatabaseObjects.Add(databaseObject);
				}
				databaseObject.Elements.AddRange(element.Elements());
			}
		}
	}

	public class Subsystem
	{
		public Project Project { get; internal set; }

		public virtual void Load(ValuesDictionary valuesDictionary)
		{
		}

		public virtual void Save(ValuesDictionary valuesDictionary)
		{
		}
	}

	public class Component
	{
		public Entity Entity { get; internal set; }

		public Project Project => Entity.Project;

		public virtual void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
		}

		public virtual void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap)
		{
		}
	}

	public class Entity
	{
		public Project Project { get; internal set; }
		public string TemplateName;
		public Dictionary<string, Component> Components = new Dictionary<string, Component>();

		public T FindComponent<T>(bool throwOnError = false) where T : class
		{
			return Components.Values.OfType<T>().FirstOrDefault() ?? (throwOnError ? throw new InvalidOperationException($"No {typeof(T).Name} in {TemplateName}.") : null);
		}
	}

	public class Project
	{
		public GameDatabase GameDatabase;
		public Dictionary<string, Subsystem> Subsystems = new Dictionary<string, Subsystem>();
		public List<Entity> Entities = new List<Entity>();

		// Creates the template's subsystems, loads them with the world's values, then its entities.
		public Project(GameDatabase gameDatabase, ValuesDictionary world)
		{
			GameDatabase = gameDatabase;
			ValuesDictionary template = new ValuesDictionary();
			template.PopulateFromDatabaseObject(gameDatabase.Database.FindDatabaseObject("GameProject", gameDatabase.ProjectTemplateType, true));
			ValuesDictionary savedSubsystems = world.GetValue("Subsystems", new ValuesDictionary());
			foreach (KeyValuePair<string, object> pair in template)
			{
				((ValuesDictionary)pair.Value).Merge(savedSubsystems.GetValue(pair.Key, new ValuesDictionary()));
				Subsystem subsystem = (Subsystem)Create((ValuesDictionary)pair.Value);
				subsystem.Project = this;
				Subsystems.Add(pair.Key, subsystem);
			}
			foreach (KeyValuePair<string, object> pair in template)
			{
				Subsystems[pair.Key].Load((ValuesDictionary)pair.Value);
			}
			foreach (KeyValuePair<string, object> pair in world.GetValue("Entities", new ValuesDictionary()))
			{
				ValuesDictionary saved = (ValuesDictionary)pair.Value;
				ValuesDictionary values = new ValuesDictionary();
				values.PopulateFromDatabaseObject(gameDatabase.Database.FindDatabaseObject(saved.GetValue<string>("Template"), gameDatabase.EntityTemplateType, true));
				values.Merge(saved);
				AddEntity(CreateEntity(values));
			}
		}

		public T FindSubsystem<T>(bool throwOnError = false) where T : class
		{
			return Subsystems.Values.OfType<T>().FirstOrDefault() ?? (throwOnError ? throw new InvalidOperationException($"No {typeof(T).Name} in the project.") : null);
		}

		// Every value that is a dictionary with a Class becomes a component, loaded in template order.
		public Entity CreateEntity(ValuesDictionary valuesDictionary)
		{
			Entity entity = new Entity { Project = this, TemplateName = valuesDictionary.DatabaseObject.Name };
			List<(Component, ValuesDictionary)> components = new List<(Component, ValuesDictionary)>();
			foreach (KeyValuePair<string, object> pair in valuesDictionary)
			{
				if (pair.Value is ValuesDictionary values && values.GetValue<string>("Class", null) != null)
				{
					Component component = (Component)Create(values);
					component.Entity = entity;
					entity.Components.Add(pair.Key, component);
					components.Add((component, values));
				}
			}
			foreach ((Component component, ValuesDictionary values) in components)
			{
				component.Load(values, new IdToEntityMap());
			}
			return entity;
		}

		public void AddEntity(Entity entity)
		{
			Entities.Add(entity);
		}

		public ValuesDictionary Save()
		{
			ValuesDictionary subsystems = new ValuesDictionary();
			foreach (KeyValuePair<string, Subsystem> pair in Subsystems)
			{
				ValuesDictionary values = new ValuesDictionary();
				pair.Value.Save(values);
				subsystems.SetValue(pair.Key, values);
			}
			ValuesDictionary entities = new ValuesDictionary();
			foreach (Entity entity in Entities)
			{
				ValuesDictionary values = new ValuesDictionary();
				values.SetValue("Template", entity.TemplateName);
				foreach (KeyValuePair<string, Component> pair in entity.Components)
				{
					ValuesDictionary componentValues = new ValuesDictionary();
					pair.Value.Save(componentValues, new EntityToIdMap());
					values.SetValue(pair.Key, componentValues);
				}
				entities.SetValue(entities.Count().ToString(), values);
			}
			ValuesDictionary world = new ValuesDictionary();
			world.SetValue("Subsystems", subsystems);
			world.SetValue("Entities", entities);
			return world;
		}

		static object Create(ValuesDictionary values)
		{
			string name = values.GetValue<string>("Class");
			Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
			return Activator.CreateInstance(type ?? throw new TypeLoadException($"Class {name} not found."));
		}
	}
}
