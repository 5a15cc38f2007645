/*
 * Holds one scratch value of each type (string, double, int and DateTime), all freely settable.
 * Only code in this assembly can create one, because the constructor is internal.
 */
using System;

namespace Eai.Services.Declarations.Desktop
{
    public class EdiTvaTemporaryData
    {
        #region Attributs
        private string mString;
        private double mDouble;
        private int mInt;
        private DateTime mDateTime;
        #endregion

        #region Constructeurs
        internal EdiTvaTemporaryData()
        {
            this.mString = string.Empty;
            this.mDouble = 0.0;
            this.mInt = 0;
            // Defaults to the local time at construction, so two instances can differ in this
            // field even if nothing is set. The other fields start empty or zero.
            this.mDateTime = DateTime.Now;
        }
        #endregion

        #region Propriétés
        public string String
        {
            set
            {
                this.mString = value;
            }
            get
            {
                return this.mString;
            }
        }

        public double Double
        {
            set
            {
                this.mDouble = value;
            }
            get
            {
                return this.mDouble;
            }
        }

        public int Int
        {
            set
            {
                this.mInt = value;
            }
            get
            {
                return this.mInt;
            }
        }

        public DateTime DateTime
        {
            set
            {
                this.mDateTime = value;
            }
            get
            {
                return this.mDateTime;
            }
        }
        #endregion
    }
}
