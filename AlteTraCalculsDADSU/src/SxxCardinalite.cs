/*
 * Holds the minimum and maximum number of occurrences of an element, where a null maximum means
 * unbounded. Instances come from the default (0,1), a copy, a "min,max" string, or explicit
 * values. Merge widens one range with another. The Is* predicates classify the pair, building on
 * IsMultiple. ToString writes the same "min,max" form the string constructor reads.
 */
using System;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable()]
    public class SxxCardinalite
    {
        #region Propriétés membres

        private Int32 _cardinaliteMin;
        private Nullable<Int32> _cardinaliteMax;

        #endregion
        #region Propriétés

        public Int32 CardinaliteMin
        {
            get
            {
                return _cardinaliteMin;
            }

            set
            {
                _cardinaliteMin = value;
            }
        }

        public Nullable<Int32> CardinaliteMax
        {
            get
            {
                return _cardinaliteMax;
            }

            set
            {
                _cardinaliteMax = value;
            }
        }

        #endregion
        #region Constructeurs

        /// <summary>
        /// Par défaut : max 1.
        /// </summary>
        public SxxCardinalite()
            : this(0, 1)
        {
        }

        /// <summary>
        /// Copie
        /// </summary>
        /// <param name="otherCardinalite">Cardinalité source.</param>
        public SxxCardinalite(SxxCardinalite otherCardinalite)
            : this(otherCardinalite.CardinaliteMin, otherCardinalite.CardinaliteMax)
        {
        }

        /// <summary>
        /// Parses "min,max". For example, "1,5" gives (1,5) and "2" gives (2,unbounded). "x,3"
        /// gives (0,3) because an unreadable minimum falls back to 0. "1,n" gives (1,unbounded)
        /// because an unreadable maximum becomes null. An empty string yields (0,unbounded).
        /// </summary>
        public SxxCardinalite(String cardinalite)
        {
            // Variante : min,max
            String[] bornes = cardinalite.Split(new Char[] { ',' });

            CardinaliteMin = 0;
            CardinaliteMax = null;

            if (0 < bornes.Length)
            {
                Nullable<Int32> n = _parse(bornes[0], 0);
                if (null != n)
                    CardinaliteMin = n.Value;

                if (1 < bornes.Length)
                    CardinaliteMax = _parse(bornes[1], null);
            }
        }

        public SxxCardinalite(Int32 cardinaliteMin, Nullable<Int32> cardinaliteMax)
        {
            CardinaliteMin = cardinaliteMin;
            CardinaliteMax = cardinaliteMax;
        }

        #endregion
        #region Méthodes

        /// <summary>
        /// Keeps the wider range: the lower minimum and the higher maximum, with unbounded beating
        /// any number. For example, (1,3) merged with (0,5) gives (0,5), and (1,3) merged with
        /// (2,unbounded) gives (1,unbounded). An unbounded maximum on this side never shrinks.
        /// </summary>
        public void Merge(SxxCardinalite otherCardinalite)
        {
            // Minimum
            if (CardinaliteMin > otherCardinalite.CardinaliteMin)
                CardinaliteMin = otherCardinalite.CardinaliteMin;

            // Maximum
            if (   (CardinaliteMax < otherCardinalite.CardinaliteMax && null != CardinaliteMax  && null != otherCardinalite.CardinaliteMax)
                || (null != CardinaliteMax && null == otherCardinalite.CardinaliteMax))
                CardinaliteMax = otherCardinalite.CardinaliteMax;
        }

        private Nullable<Int32> _parse(String s, Nullable<Int32> valeurDefaut)
        {
            s = s.Trim();

            Nullable<Int32> valeur;
            Int32 i;
            // Input is trimmed first, so " 3 " parses as 3. Any text TryParse rejects returns the
            // given default instead.
            valeur = Int32.TryParse(s, out i) ? i : valeurDefaut;

            return valeur;
        }

        /// <summary>
        /// True when the maximum is unbounded or above 1. A maximum of 0 or 1 is not multiple.
        /// </summary>
        public Boolean IsMultiple()
        {
            if (null != CardinaliteMax)
            {
                Nullable<Int32> n = CardinaliteMax;
                if (n > 1 && null != n)
                    return true;
            }
            else
                return true;

            return false;
        }

        /// <summary>
        /// True only for exactly (0,1). An unbounded maximum does not count.
        /// </summary>
        public Boolean IsZeroToOne()
        {
            if (0 == CardinaliteMin)
            {
                Nullable<Int32> n = CardinaliteMax;
                if (1 == n && null != n)
                    return true;
            }

            return false;
        }

        public Boolean IsZeroToMany()
        {
            return (0 == CardinaliteMin && IsMultiple());
        }

        /// <summary>
        /// True only for exactly (1,1).
        /// </summary>
        public Boolean IsOneToOne()
        {
            if (1 == CardinaliteMin)
            {
                Nullable<Int32> n = CardinaliteMax;
                if (1 == n && null != n)
                    return true;
            }

            return false;
        }

        public Boolean IsOneToMany()
        {
            return (1 == CardinaliteMin && IsMultiple());
        }

        /// <summary>
        /// A minimum of 2 or more with a multiple maximum. For example, (2,unbounded) and (3,5)
        /// both qualify.
        /// </summary>
        public Boolean IsManyToMany()
        {
            return (1 < CardinaliteMin && IsMultiple());
        }

        /// <summary>
        /// Depends only on the minimum: any value above 0 makes the element obligatory, whatever
        /// the maximum.
        /// </summary>
        public Boolean IsObligatory()
        {
            return (0 < CardinaliteMin);
        }

        /// <summary>
        /// Forbidden only when the maximum is exactly 0. An unbounded maximum is never forbidden.
        /// </summary>
        public Boolean IsForbidden()
        {
            Nullable<Int32> n = CardinaliteMax;
            if (0 == n && null != n)
                return true;

            return false;
        }

        #endregion
        #region Surcharges Object

        // ToString
        public override String ToString()
        {
            // An unbounded maximum is written as "n". For example, (0,unbounded) gives "0,n",
            // which the string constructor reads back as the same pair.
            return (CardinaliteMin.ToString() + "," + (null == CardinaliteMax ? "n" : CardinaliteMax.ToString()));
        }

        #endregion
    }
}
