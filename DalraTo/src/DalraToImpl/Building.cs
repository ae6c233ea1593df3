/*
 * Exposes a building object of the runtime type held in TypeBuilding through the IBuilding
 * members. A constructor either creates a fresh instance or wraps a given one. Each getter then
 * reads a named property through BaseObject reflection, and the Id setter and the last three
 * members go one level deeper to a nested Value property.
 */
using System;

namespace DalraTo.DalraToImpl
{
    class Building : DalraTo.PelneLinRefectionHelper.BaseObject, DalraTo.PelneLinRefectionHelper.IBuilding
    {

        /// <summary>
        /// Must be assigned before the parameterless constructor runs. Activator.CreateInstance
        /// throws on null and needs a public parameterless constructor on the type.
        /// </summary>
        static public Type TypeBuilding;

        public Building()
        {
            this.QuickImmoObject = Activator.CreateInstance(TypeBuilding);
        }

        public Building(object ob)
        {
            this.QuickImmoObject = ob;
        }


        public string Id
        {
            get { return this.GetPropertyString("Id"); }
            // Id holds an object with its own Value property, so the setter writes there, while
            // the getter returns that holder's ToString.
            set { DalraTo.PelneLinRefectionHelper.BaseObject.SetProperty(this.GetProperty("Id"), "Value", value);}
        }


        public string Description
        {
            get { return this.GetPropertyString("Bezeichnung"); }
        }


        public string Street
        {
            get { return this.GetPropertyString("Strasse"); }
        }

        public string Zip
        {
            get { return this.GetPropertyString("PLZ"); }
        }

        public string City
        {
            get { return this.GetPropertyString("Ort"); }
        }

        public int BuildYear
        {
            // Baujahr is converted by calling its own parameterless ToInt, whose result must be a
            // boxed int.
            get { return this.GetPropertyInt("Baujahr"); }
        }


        public object NK_AZvon
        {
            // Returns the raw Value object with no conversion or cast.
            get { return DalraTo.PelneLinRefectionHelper.BaseObject.GetProperty(this.GetProperty("NK_AZvon"), "Value"); }
        }


        public object HK_AZbis
        {
            get { return DalraTo.PelneLinRefectionHelper.BaseObject.GetProperty(this.GetProperty("HK_AZbis"), "Value"); }
        }
        

        public object NK_AZbis
        {
            get { return DalraTo.PelneLinRefectionHelper.BaseObject.GetProperty(this.GetProperty("NK_AZbis"), "Value"); }
        }
    }
}
