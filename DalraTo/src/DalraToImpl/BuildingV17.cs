/*
 * Exposes a building object of the runtime type in TypeBuilding through the same IBuilding members
 * and reflection path as Building. It reads its values under the property names spelled below.
 * Each getter resolves a named property on the wrapped object, and the Id setter and the dated
 * members reach into a nested Value property.
 */
using System;

namespace DalraTo.DalraToImpl
{
    class BuildingV17 : DalraTo.PelneLinRefectionHelper.BaseObject, DalraTo.PelneLinRefectionHelper.IBuilding
    {

        /// <summary>
        /// Must be assigned before new BuildingV17() is called, or CreateInstance throws on the
        /// null type.
        /// </summary>
        static public Type TypeBuilding;

        public BuildingV17()
        {
            this.QuickImmoObject = Activator.CreateInstance(TypeBuilding);
        }

        public BuildingV17(object ob)
        {
            this.QuickImmoObject = ob;
        }


        public string Id
        {
            get { return this.GetPropertyString("Id"); }
            // Writes the Value property of the Id holder, not Id itself.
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
            // Reads Plz where Building reads PLZ. Lookup is case-sensitive, so a name absent on
            // the wrapped type makes GetProperty return null and the call throw
            // NullReferenceException.
            get { return this.GetPropertyString("Plz"); }
        }

        public string City
        {
            get { return this.GetPropertyString("Ort"); }
        }

        public int BuildYear
        {
            get { return this.GetPropertyInt("Baujahr"); }
        }


        public object NK_AZvon
        {
            // NkAZvon, HkAZbis and NkAZbis replace the underscored names that Building reads.
            get { return DalraTo.PelneLinRefectionHelper.BaseObject.GetProperty(this.GetProperty("NkAZvon"), "Value"); }
        }


        public object HK_AZbis
        {
            get { return DalraTo.PelneLinRefectionHelper.BaseObject.GetProperty(this.GetProperty("HkAZbis"), "Value"); }
        }
        

        public object NK_AZbis
        {
            get { return DalraTo.PelneLinRefectionHelper.BaseObject.GetProperty(this.GetProperty("NkAZbis"), "Value"); }
        }
    }
}
