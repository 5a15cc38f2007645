/*
 * Builds and serves cardinality rules for groups from an XML description.
 * ListesSxxGroupesCardinalites.Load reads a Messages list, mapping each message code to its
 * allowed population codes, and a Groupes list, building one SxxGroupeCardinalite per group
 * number; each of those turns its element into a tree of _itemCardinalite nodes nested by Message,
 * Periodicite and CodePopulation. FindGroupeCardinalite then resolves, for one message and
 * periodicity, an SxxGroupePeriodeCardinalite holding either a single cardinality or one per
 * allowed population code. GetCardinalite on that object answers for the codes actually present,
 * and Load must run before FindGroupeCardinalite.
 */
using System;
using System.Collections.Generic;

using System.Xml;

using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    #region Sous-classe interne

    [System.SerializableAttribute()]
    internal class SxxGroupeCardinalite
    {
        #region Membres

        /// <summary>
        /// Root of the cardinality tree; its own Cardinalite applies when no message-level entry
        /// overrides it.
        /// </summary>
        _itemCardinalite _defaultCardinalite;

        #endregion

        #region Interface

        private SxxGroupeCardinalite() { }

        internal SxxGroupeCardinalite(XmlElement elementParent)
        {
            // The names give the nesting order of child elements: Message children of the group,
            // Periodicite inside each Message, CodePopulation inside each Periodicite.
            _defaultCardinalite = new _itemCardinalite(elementParent, "Message", "Periodicite", "CodePopulation");
        }

        internal SxxGroupePeriodeCardinalite CreateSxxGroupePeriodeCardinalite(MessageDADSU_Cahier message, PeriodiciteDADSU_Cahier periodicite, string codesPopulationAutorises)
        {
            SxxGroupePeriodeCardinalite groupeCar = new SxxGroupePeriodeCardinalite(message, periodicite);

            // Cas particulier : l'attribut CodesPopulationAutorises est très SPECIFIQUE ...
            if (codesPopulationAutorises != null && !string.IsNullOrEmpty(codesPopulationAutorises))
            {
                // Each allowed population code is resolved separately. If each code's cardinality
                // matches the one before, no dictionary is kept and the plain lookup below is
                // used, so a per-population filter exists only when the codes differ; a single
                // code never creates one.
                bool cardinalitesIdentiques = true;
                SxxCardinalite cardinaliteTest = null;

                Dictionary<string, SxxCardinalite> dicoCodesPopulation = new Dictionary<string, SxxCardinalite>();
                // Codes are '|'-separated, e.g. "01|02"; a repeated code makes Add throw.
                string[] codes = codesPopulationAutorises.Split('|');
                SxxCardinalite cardi;
                foreach (string code in codes)
                {
                    cardi = _findCardinalite(message, periodicite, code);
                    dicoCodesPopulation.Add(code, cardi);
                    if (cardinaliteTest != null && cardinaliteTest != cardi)
                        cardinalitesIdentiques = false;
                    cardinaliteTest = cardi;
                }
                if (!cardinalitesIdentiques)
                    groupeCar.CardinaliteCodesPopulationAutorises = dicoCodesPopulation;
            }

            // With a dictionary, the group-wide Cardinalite is a new SxxCardinalite built from one
            // entry with the others merged into it; e.g. codes 01→A and 02→B give the dictionary
            // {01:A, 02:B} and a Cardinalite from A merged with B.
            if (groupeCar.CardinaliteCodesPopulationAutorises != null && groupeCar.CardinaliteCodesPopulationAutorises.Count > 0)
            {
                foreach (KeyValuePair<string, SxxCardinalite> itemCar in groupeCar.CardinaliteCodesPopulationAutorises)
                {
                    if (groupeCar.Cardinalite == null)
                        groupeCar.Cardinalite = new SxxCardinalite(itemCar.Value);
                    else
                        groupeCar.Cardinalite.Merge(itemCar.Value);
                }
            }
            else
            {
                // Without differing population codes the lookup ignores populations.
                groupeCar.Cardinalite = _findCardinalite(message, periodicite);
            }
            return groupeCar;
        }

        private SxxCardinalite _findCardinalite(
            MessageDADSU_Cahier message,
            PeriodiciteDADSU_Cahier periodicite)
        {
            return _findCardinalite(message, periodicite, null);
        }

        /// <summary>
        /// Resolves from most general to most specific. It starts with the root cardinality and
        /// replaces it with the message entry's, or with the entry keyed "" when the message has
        /// none. It then does the same with the periodicity entry, and finally with the population
        /// entry, which has no "" fallback and is only tried when a code is given. Levels without
        /// their own Cardinalite keep the value inherited from above.
        /// </summary>
        private SxxCardinalite _findCardinalite(
            MessageDADSU_Cahier message, 
            PeriodiciteDADSU_Cahier periodicite,
            string codePopulation)
        {
            // _defaultCardinalite is set only by the XML constructor, so null means an instance
            // made by the private parameterless constructor.
            if (_defaultCardinalite == null)
                return null;
               

            string msgKey = SxxBase.MessageEnumToString(message);
            string periodKey = SxxBase.PeriodiciteEnumToString(periodicite);

            SxxCardinalite card = _defaultCardinalite.Cardinalite;

            if (_defaultCardinalite.ChildsItems != null)
            {
                _itemCardinalite msgsCards = null;
                if (!_defaultCardinalite.ChildsItems.TryGetValue(msgKey, out msgsCards))
                    _defaultCardinalite.ChildsItems.TryGetValue("", out msgsCards);

                if (msgsCards != null)
                {
                    if (msgsCards.Cardinalite != null)
                        card = msgsCards.Cardinalite;
                    if (msgsCards.ChildsItems != null)
                    {
                        _itemCardinalite periodCards = null;
                        if (!msgsCards.ChildsItems.TryGetValue(periodKey, out periodCards))
                            msgsCards.ChildsItems.TryGetValue("", out periodCards);

                        if (periodCards != null)
                        {
                            if (periodCards.Cardinalite != null)
                                card = periodCards.Cardinalite;
                            if (periodCards.ChildsItems != null && codePopulation != null)
                            {
                                _itemCardinalite populCards = null;
                                periodCards.ChildsItems.TryGetValue(codePopulation, out populCards);
                                if (populCards != null && populCards.Cardinalite != null)
                                    card = populCards.Cardinalite;
                            }
                        }
                    }
                }
            }

            // When no level of the tree defines a cardinality, a new SxxCardinalite(0, 0) is
            // returned instead of null.
            if (card == null)
                return new SxxCardinalite(0, 0);
            else
                return card;
        }

        #endregion

        #region _itemCardinalite

        [System.SerializableAttribute()]
        private class _itemCardinalite
        {
            #region Membres

            SxxCardinalite _cardinalite;
            Dictionary<string, _itemCardinalite> _childItems;

            #endregion

            #region Interface

            private _itemCardinalite() { } // Pour sérialisation

            internal SxxCardinalite Cardinalite { get { return _cardinalite; } }
            internal Dictionary<string, _itemCardinalite> ChildsItems { get { return _childItems; } }


            /// <summary>
            /// Builds one tree level: it reads this element's Cardinalite attribute, then builds a
            /// child node from the remaining names for each direct child element named
            /// elementsNames[0], keyed by each '|'-separated part of its Code attribute.
            /// </summary>
            public _itemCardinalite(XmlElement elementParent, params string[] elementsNames)
            {
                string[] nextElementsName = null;
                if( elementsNames != null && elementsNames.Length > 1 )
                {
                    // Shifts the names left by one, e.g. {Message, Periodicite, CodePopulation}
                    // becomes {Periodicite, CodePopulation}; with one name left it stays null.
                    nextElementsName = new string[elementsNames.Length - 1];
                    for(int i=1 ; i<elementsNames.Length ; i++ )
                        nextElementsName[i-1] = elementsNames[i];
                }

                // XmlElement.GetAttribute returns an empty string for a missing attribute, so a
                // node without Cardinalite keeps null and inherits during lookup.
                string cardinaliteValeur = elementParent.GetAttribute("Cardinalite");
                if (cardinaliteValeur != null && !String.IsNullOrEmpty(cardinaliteValeur))
                {
                    _cardinalite = new SxxCardinalite(cardinaliteValeur);
                }
                else
                {
                    _cardinalite = null;
                }

                _childItems = null;
                foreach (XmlNode node in elementParent)
                {
                    if (node.NodeType == XmlNodeType.Element)
                    {
                        XmlElement element = (XmlElement)node;
                        if (element.Name == elementsNames[0])
                        {
                            if (_childItems == null)
                                _childItems = new Dictionary<string, _itemCardinalite>();

                            // A missing Code gives "", which _findCardinalite uses as the fallback
                            // key for messages or periodicities not listed. "A|B" adds two keys,
                            // each with its own node built from the same element, and a code
                            // repeated among siblings makes Add throw.
                            string code = element.GetAttribute("Code");
                            string[] codes = code.Split('|');
                            foreach(string item in codes)                            
                                _childItems.Add(item, new _itemCardinalite(element, nextElementsName));
                        }
                    }                
                }
            
            }

            #endregion
        }

        #endregion
    }

    [System.SerializableAttribute()]
    public class SxxGroupePeriodeCardinalite
    {
        #region Membres

        Main.MessageDADSU_Cahier _message;
        Main.PeriodiciteDADSU_Cahier _periodicite;

        SxxCardinalite _cardinalite;
        Dictionary<string, SxxCardinalite> _cardinaliteCodesPopulationAutorises;

        #endregion

        #region Interface

        private SxxGroupePeriodeCardinalite() { }

        internal Main.MessageDADSU_Cahier Message { get { return _message; } }
        internal Main.PeriodiciteDADSU_Cahier Periodicite { get { return _periodicite; } }

        internal SxxCardinalite Cardinalite 
        { 
            get { return _cardinalite; }
            set { _cardinalite = value; }        
        }
        internal Dictionary<string, SxxCardinalite> CardinaliteCodesPopulationAutorises
        {
            get { return _cardinaliteCodesPopulationAutorises; }
            set { _cardinaliteCodesPopulationAutorises = value; }
        }

        internal SxxGroupePeriodeCardinalite(Main.MessageDADSU_Cahier message, Main.PeriodiciteDADSU_Cahier periodicite)
        {
            _message = message;
            _periodicite = periodicite;

            _cardinalite = null;
            _cardinaliteCodesPopulationAutorises = null;
        }

        /// <summary>
        /// True only when CreateSxxGroupePeriodeCardinalite found differing cardinalities for the
        /// allowed population codes.
        /// </summary>
        internal bool ExisteFiltreCodePopulation()
        {
            return _cardinaliteCodesPopulationAutorises != null && _cardinaliteCodesPopulationAutorises.Count > 0;
        }
  
        /// <summary>
        /// With population codes, merges the cardinalities of the codes found in the per-population
        /// dictionary, skipping unknown codes, and returns (0, 0) when none is found; this branch
        /// reads the dictionary, so it requires one to be set. Without codes it returns the
        /// group-wide Cardinalite, or a default SxxCardinalite when none was set.
        /// </summary>
        internal SxxCardinalite GetCardinalite(List<string> codesPopulation)
        {   
            if (codesPopulation != null && codesPopulation.Count > 0)
            {
                SxxCardinalite card = null;
                SxxCardinalite cardi;
                foreach (string codePopulation in codesPopulation)
                {
                    cardi = null;
                    if (CardinaliteCodesPopulationAutorises.TryGetValue(codePopulation, out cardi) && cardi != null)
                    {
                        if (card == null)
                            card = new SxxCardinalite(cardi);
                        else
                            card.Merge(cardi);
                    }
                }

                if (card == null)
                    return new SxxCardinalite(0, 0);
                else
                    return card;
            }
            else
            {
                if(_cardinalite != null )
                    return _cardinalite;
                else
                    return new SxxCardinalite();
            }
        }

        #endregion
    }

    [System.SerializableAttribute()]
    public class ListesSxxGroupesCardinalites
    {
        #region Membres

        Dictionary<string, string> _listeMessages;
        Dictionary<string, SxxGroupeCardinalite> _listeGroupes;

        #endregion

        #region Public

        public ListesSxxGroupesCardinalites() { }

        /// <summary>
        /// Replaces both lookup tables on each call and scans only direct children named Messages
        /// or Groupes; other elements are ignored.
        /// </summary>
        public void Load(XmlElement elementParent)
        {
            _listeMessages = new Dictionary<string, string>();
            _listeGroupes = new Dictionary<string, SxxGroupeCardinalite>();

            foreach (XmlNode node in elementParent)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement element = (XmlElement)node;
                    if (element.Name == "Messages")
                    {
                        _loadMessages(element);
                    }
                    else if (element.Name == "Groupes")
                    {
                        _loadGroupes(element);
                    }
                }
            }
        }

        private void _loadMessages(XmlElement elementParent)
        {
            foreach (XmlNode node in elementParent)
            {  
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement element = (XmlElement)node;
                    if (element.Name == "Message")
                    {
                        string code = element.GetAttribute("Code");
                        string codesPopulation = element.GetAttribute("CodesPopulation");
                        // A message code maps to its raw CodesPopulation string, which is "" when
                        // the attribute is absent; a repeated Code makes Add throw.
                        _listeMessages.Add(code, codesPopulation);
                    }
                }
            }
        }

        private void _loadGroupes(XmlElement elementParent)
        {
            foreach (XmlNode node in elementParent)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement element = (XmlElement)node;

                    // Every element child is taken as a group whatever its name, keyed by its
                    // Numero attribute; a repeated number makes Add throw.
                    string numero = element.GetAttribute("Numero");

                    SxxGroupeCardinalite groupeCar = new SxxGroupeCardinalite(element);
                    _listeGroupes.Add(numero, groupeCar);
                }
            }
        }


        /// <summary>
        /// Returns null for an unknown group number. A message absent from the Messages list passes
        /// null population codes, and an empty CodesPopulation passes "", and both lead to the
        /// plain message and periodicity lookup.
        /// </summary>
        public SxxGroupePeriodeCardinalite FindGroupeCardinalite(string numero, MessageDADSU_Cahier message, PeriodiciteDADSU_Cahier periodicite)
        {
            SxxGroupeCardinalite groupeCard = null;
            if (_listeGroupes.TryGetValue(numero, out groupeCard))
            {
                string codesPopulationAutorises = null;
                _listeMessages.TryGetValue(SxxBase.MessageEnumToString(message), out codesPopulationAutorises);
                return groupeCard.CreateSxxGroupePeriodeCardinalite(message, periodicite, codesPopulationAutorises);
            }
            return null;
        }

        #endregion
    }
    #endregion
}
