/*
 * Offers to buy a storage chest for 100000. When confirmed, it builds a new entity from the
 * CloudChest template and places its block entity at one of six X coordinates picked by the
 * constructor argument. It then adds the entity to the project, charges the price through MyUpdate
 * and closes itself. Cancel just closes the dialog.
 */
using System.Xml.Linq;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;
using Game;

namespace EconomyAPI
{
    public class BuyCloudDialog : Dialog
    {
        private MyUpdate myUpdate;
        private ButtonWidget ok;
        private ButtonWidget cancel;
        private int type;//0,1,2,3,4,5 坐标(0,0,0),(1,0,0),等等

        /// <summary>
        /// MyUpdate is found with the required flag set, so the dialog should only be built while a
        /// project containing that subsystem is loaded. The OK and Cancel buttons must exist in the
        /// loaded layout.
        /// </summary>
        public BuyCloudDialog(int type)
        {
            myUpdate = GameManager.Project.FindSubsystem<MyUpdate>(true);
            this.type = type;
            XElement node = ContentManager.Get<XElement>("EconomyDialog/BuyCloudDialog");
            LoadChildren(this, node);
            ok = Children.Find<ButtonWidget>("OK");
            cancel = Children.Find<ButtonWidget>("Cancel");
        }

        public override void Update()
        {
            // The OK button is enabled only while the balance covers the 100000 price, and this is
            // re-checked every frame.
            ok.IsEnabled = myUpdate.money >= 100000;
            if(ok.IsClicked)
            {
                DatabaseObject databaseObject = GameManager.Project.GameDatabase.Database.FindDatabaseObject("CloudChest", GameManager.Project.GameDatabase.EntityTemplateType, true);
                // A fresh dictionary is filled from the template so the coordinates can be changed
                // before the entity is created.
                ValuesDictionary valuesDictionary = new ValuesDictionary();
                valuesDictionary.PopulateFromDatabaseObject(databaseObject);
                // For example, type 3 puts the chest at Point3(3,0,0). A type outside 0..5 matches
                // no case and keeps the template's own coordinates.
                switch (type)
                {
                    case 0:
                        valuesDictionary.GetValue<ValuesDictionary>("BlockEntity").SetValue<Point3>("Coordinates", new Point3(0, 0, 0));
                        break;
                    case 1:
                        valuesDictionary.GetValue<ValuesDictionary>("BlockEntity").SetValue<Point3>("Coordinates", new Point3(1, 0, 0));
                        break;
                    case 2:
                        valuesDictionary.GetValue<ValuesDictionary>("BlockEntity").SetValue<Point3>("Coordinates", new Point3(2, 0, 0));
                        break;
                    case 3:
                        valuesDictionary.GetValue<ValuesDictionary>("BlockEntity").SetValue<Point3>("Coordinates", new Point3(3, 0, 0));
                        break;
                    case 4:
                        valuesDictionary.GetValue<ValuesDictionary>("BlockEntity").SetValue<Point3>("Coordinates", new Point3(4, 0, 0));
                        break;
                    case 5:
                        valuesDictionary.GetValue<ValuesDictionary>("BlockEntity").SetValue<Point3>("Coordinates", new Point3(5, 0, 0));
                        break;
                }
                // The entity is created and added to the project before the price is charged and
                // the dialog is hidden.
                Entity entity = GameManager.Project.CreateEntity(valuesDictionary);
                GameManager.Project.AddEntity(entity);
                myUpdate.ConsumeMoney(100000);
                DialogsManager.HideDialog(this);
            }
            if(cancel.IsClicked)
            {
                DialogsManager.HideDialog(this);
            }
        }

    }
}
