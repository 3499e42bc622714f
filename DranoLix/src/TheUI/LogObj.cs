/*
 * A plain data holder for four strings: a title, a unit, a value and a value unit. It derives from
 * Java.Lang.Object so instances can be passed where Android expects Java objects. Each property
 * only reads or writes its field.
 */
using System;
namespace TheUI
{
    public class LogObj : Java.Lang.Object
    {
        string title;
        string unit;
        string value;
        string valUnit;

        /// <summary>
        /// Leaves all four fields null until the properties are set.
        /// </summary>
        public LogObj()
        {

        }

        public LogObj(string title, string unit, string value, string valUnit)
        {
            this.title = title;
            this.unit = unit;
            this.value = value;
            this.valUnit = valUnit;
        }

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }
        public string Unit
        {
            get
            {
                return this.unit;
            }
            set
            {
                this.unit = value;
            }
        }
        public string Value
        {
            get
            {
                return this.value;
            }
            set
            {
                // Here value is the setter's incoming argument, while this.value is the field.
                this.value = value;
            }
        }
        public string ValUnit
        {
            get
            {
                return this.valUnit;
            }
            set
            {
                this.valUnit = value;
            }
        }
    }
}
