/*
 * Wraps a flat object of the runtime type TypeFlat through BaseObject reflection, exposing its Id,
 * text fields and area by property name.
 */
using System;

namespace DalraTo.PelneLinRefectionHelper
{
    class Flat : BaseObject
    {
        /// <summary>
        /// Must be assigned before new Flat() creates an instance.
        /// </summary>
        static public Type TypeFlat;

        public Flat()
        {
            this.QuickImmoObject = Activator.CreateInstance(TypeFlat);
        }

        public Flat(object ob)
        {
            this.QuickImmoObject = ob;
        }

        public string Id
        {
            get { return this.GetPropertyString("Id"); }
            set {
                
                // Writes the Value property of the object held in Id, not Id itself.
                BaseObject.SetProperty(this.GetProperty("Id"), "Value", value); 
            }
        }


        public string Description
        {
            get { return this.GetPropertyString("Bezeichnung"); }
        }


        public string Floor
        {
            get { return this.GetPropertyString("Etage"); }
        }

        public double Area
        {
            get { return this.GetPropertyDouble("Flaeche"); }
        }
    }
}
