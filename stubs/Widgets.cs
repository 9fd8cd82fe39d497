// A plain stand-in of the game's widgets and dialogs: not the game's own code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Engine;
using Engine.Input;

namespace Game
{
	public enum LayoutDirection
	{
		Horizontal,
		Vertical
	}

	public enum WidgetAlignment
	{
		Near,
		Center,
		Far,
		Stretch
	}

	public class Widget
	{
		public string Name { get; set; }
		public bool IsEnabled { get; set; } = true;
		public bool IsVisible { get; set; } = true;
		public bool IsHitTestVisible { get; set; } = true;
		public Vector2 Size { get; set; }
		public WidgetAlignment HorizontalAlignment { get; set; }
		public WidgetAlignment VerticalAlignment { get; set; }
		public ContainerWidget ParentWidget { get; internal set; }

		public virtual void Update()
		{
		}

		// Makes the widget of the element's class, sets its attributes as properties and loads its children.
		public static Widget LoadWidget(object eventsTarget, XElement node, ContainerWidget parentWidget)
		{
			Widget widget = (Widget)Activator.CreateInstance(typeof(Widget).Assembly.GetType("Game." + node.Name.LocalName, true));
			foreach (XAttribute attribute in node.Attributes())
			{
				var property = widget.GetType().GetProperty(attribute.Name.LocalName);
				property.SetValue(widget, property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, attribute.Value)
					: Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture));
			}
			(widget as ContainerWidget)?.LoadChildren(eventsTarget, node);
			parentWidget?.Children.Add(widget);
			return widget;
		}
	}

	public class WidgetsList : IEnumerable<Widget>
	{
		readonly ContainerWidget m_parent;
		readonly List<Widget> m_widgets = new List<Widget>();

		public WidgetsList(ContainerWidget parent)
		{
			m_parent = parent;
		}

		public void Add(params Widget[] widgets)
		{
			foreach (Widget widget in widgets)
			{
				widget.ParentWidget = m_parent;
				m_widgets.Add(widget);
			}
		}

		public void Clear() => m_widgets.Clear();

		// Searches the whole subtree.
		public T Find<T>(string name, bool throwIfNotFound = true) where T : class
		{
			foreach (Widget widget in m_widgets)
			{
				if (widget.Name == name && widget is T found)
				{
					return found;
				}
				if (widget is ContainerWidget container && container.Children.Find<T>(name, false) is T inner)
				{
					return inner;
				}
			}
			return throwIfNotFound ? throw new KeyNotFoundException($"Required widget \"{name}\" not found.") : null;
		}

		public IEnumerator<Widget> GetEnumerator() => m_widgets.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class ContainerWidget : Widget
	{
		public WidgetsList Children { get; }

		public ContainerWidget()
		{
			Children = new WidgetsList(this);
		}

		public void LoadChildren(object eventsTarget, XElement node)
		{
			foreach (XElement element in node.Elements())
			{
				LoadWidget(eventsTarget, element, this);
			}
		}
	}

	public class CanvasWidget : ContainerWidget
	{
		public Dictionary<Widget, Vector2> Positions = new Dictionary<Widget, Vector2>();

		public void SetWidgetPosition(Widget widget, Vector2 position) => Positions[widget] = position;
	}

	public class StackPanelWidget : ContainerWidget
	{
		public LayoutDirection Direction { get; set; }
	}

	public class GridPanelWidget : ContainerWidget
	{
		public int RowsCount { get; set; }
		public int ColumnsCount { get; set; }
		public Dictionary<Widget, Point2> Cells = new Dictionary<Widget, Point2>();

		public void SetWidgetCell(Widget widget, Point2 cell) => Cells[widget] = cell;
	}

	public class LabelWidget : Widget
	{
		public string Text { get; set; }
	}

	public class ButtonWidget : Widget
	{
		public string Text { get; set; }
		public Color Color { get; set; } = Color.White;

		// True in the frame that the pointer clicked it, while it is enabled and shown.
		public bool IsClicked => Pointer.Clicked == this && IsEnabled && IsVisible;
	}

	public class BevelledButtonWidget : ButtonWidget
	{
	}

	public class InventorySlotWidget : Widget
	{
		public ComponentInventoryBase Inventory;
		public int SlotIndex;

		public void AssignInventorySlot(ComponentInventoryBase inventory, int slotIndex)
		{
			Inventory = inventory;
			SlotIndex = slotIndex;
		}
	}

	public class SliderWidget : Widget
	{
		public float MinValue { get; set; }
		public float MaxValue { get; set; } = 1f;
		public float Value { get; set; }
	}

	public class BlockIconWidget : Widget
	{
		public int Value { get; set; }
	}

	// Each row is made by ItemWidgetFactory; SelectedItem is set by input.
	public class ListPanelWidget : ContainerWidget
	{
		public List<object> Items = new List<object>();
		public Func<object, Widget> ItemWidgetFactory { get; set; }
		public object SelectedItem { get; set; }
		public float ScrollPosition { get; set; }

		public void AddItem(object item)
		{
			Items.Add(item);
			Children.Add(ItemWidgetFactory != null ? ItemWidgetFactory(item) : new LabelWidget { Text = item.ToString() });
		}

		public void ClearItems()
		{
			Items.Clear();
			Children.Clear();
			SelectedItem = null;
		}
	}

	public class Dialog : CanvasWidget
	{
	}

	public class ListSelectionDialog : Dialog
	{
		readonly ListPanelWidget m_listWidget = new ListPanelWidget { Name = "ListSelectionDialog.List" };
		readonly Action<object> m_selectionHandler;

		public ListSelectionDialog(string title, IEnumerable items, float itemSize, Func<object, string> itemToStringConverter, Action<object> selectionHandler)
		{
			m_selectionHandler = selectionHandler;
			m_listWidget.ItemWidgetFactory = item => new LabelWidget { Text = itemToStringConverter(item) };
			Children.Add(new LabelWidget { Name = "ListSelectionDialog.Title", Text = title }, m_listWidget);
			foreach (object item in items)
			{
				m_listWidget.AddItem(item);
			}
		}

		public override void Update()
		{
			if (m_listWidget.SelectedItem != null)
			{
				DialogsManager.HideDialog(this);
				m_selectionHandler(m_listWidget.SelectedItem);
			}
		}
	}

	public static class DialogsManager
	{
		public static List<Dialog> Dialogs = new List<Dialog>();

		/// <summary>
		/// Unlike the game's DialogsManager, which adds the dialog to parentWidget's children, this
		/// stub ignores parentWidget and only appends the dialog to the static Dialogs list, which
		/// the tests read directly.
		/// </summary>
		public static void ShowDialog(ContainerWidget parentWidget, Dialog dialog) => Dialogs.Add(dialog);

		public static void HideDialog(Dialog dialog) => Dialogs.Remove(dialog);
	}
}
