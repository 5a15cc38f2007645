#region using

using System;
using System.Xml.Serialization;
using System.Diagnostics;

#endregion

namespace Valdera.Kernel.Core
{
    using DateTime = System.DateTime;
    /// <summary>
    /// Factory pour la génération de guid
    /// </summary>
    public abstract class PrinoraGuidFactory
    {

        #region Constructeur(s)
        /// <summary>
        /// The constructor is protected and everything else is static, so callers only ever use
        /// NewGuid and Algorithm.
        /// </summary>
        protected PrinoraGuidFactory()
        {

        }
        #endregion

        #region Variable(s)
        /// <summary>
        /// Générateur
        /// </summary>
        static PrinoraGuidFactory.GuidGenerator _generator = null;

        /// <summary>
        /// Objet servant pour le lock à l'initialisation
        /// </summary>
        private static object _lockForInit = new object();
        #endregion

        #region Propriété(s)
        /// <summary>
        /// Algorithme utilisé par le génerateur de guid
        /// </summary>
        public static PrinoraGuidFactory.AlgorithmEnum Algorithm
        {
            get
            {
                return PrinoraCoreConfigContainer.GuidAlgorithm;
            }
            // Changing the algorithm discards the current generator. The next NewGuid call then
            // builds one that matches the new setting.
            set
            {
                PrinoraCoreConfigContainer.GuidAlgorithm = value;
                // This log line reads Algorithm back from the configuration container, so it
                // reports the value as it was stored.
                VallaraLog.Info("GUIDS", "Algorithm of guids generator has been set to : " + Algorithm);

                // On réinitialise le générateur s'il existe
                lock (_lockForInit)
                {
                    _generator = null;
                }
            }
        }
        #endregion

        #region Methode(s)

        /// <summary>
        /// Retourne une nouveau Guid
        /// </summary>
        /// <returns>Guid</returns>
        public static Guid NewGuid()
        {
            // Double-checked locking means that after first use, calls skip the lock. The second
            // check stops two threads that race here from each building a generator.
            PrinoraGuidFactory.GuidGenerator generator = _generator;
            if (generator == null)
            {
                lock (_lockForInit)
                {
                    if (_generator == null)
                    {
                        VallaraLog.Info("GUIDS", "Guids generator will use algorithm : " + Algorithm);
                        switch (Algorithm)
                        {
                            case AlgorithmEnum.Default:
                                _generator = new BasicDotNetGenerator();
                                break;
                            case AlgorithmEnum.Sequential:
                                _generator = new SequentialGenerator();
                                break;
                            // Any value outside the declared members, such as a cast integer,
                            // falls back to the plain .NET generator.
                            default:
                                _generator = new BasicDotNetGenerator();
                                break;
                        }
                    }
                    generator = _generator;
                }
            }
            // The generator is used through a local copy, so a concurrent Algorithm change that
            // resets the field does not affect this call.
            return generator.NewGuid();
        }
        #endregion

        #region AlgorithmEnum
        /// <summary>
        /// Enum pour la configuration de l'algorithme de génération de guid
        /// </summary>
        public enum AlgorithmEnum
        {
            Default,
            Sequential
        }
        #endregion

        #region Classes internes

        /// <summary>
        /// Classe de base d'un générateur de guid
        /// </summary>
        internal abstract class GuidGenerator
        {
            internal abstract Guid NewGuid();
        }

        /// <summary>
        /// Classe de générateur de guid séquentiel
        /// </summary>
        internal sealed class SequentialGenerator : GuidGenerator
        {
            /// <summary>
            /// Constructeur
            /// </summary>
            internal SequentialGenerator()
            {
                // The stopwatch supplies elapsed time from a high-resolution counter, and
                // _startTime anchors it to the wall clock once at creation.
                _stopwatch = new Stopwatch();
                _stopwatch.Start();

                _startTime = DateTime.UtcNow.Ticks;
                // The division is done in floating point and gives the number of DateTime ticks
                // per stopwatch tick.
                _frequencyFactor = (double)TimeSpan.TicksPerSecond / Stopwatch.Frequency;
            }

            /// <summary>
            /// Retourne un guid
            /// </summary>
            /// <returns>Guid</returns>
            internal override Guid NewGuid()
            {
                // Starting from a random Guid keeps bytes 8 to 15 random. Two Guids made within
                // the same time step still differ through those bytes.
                Byte[] guidArray = Guid.NewGuid().ToByteArray();
                //Take the current ticks divided by 100; only the low bytes
                //of that value are used to replace the start of the Guid.
                long timeValue = _getTicks() / 100;
                // BitConverter follows the machine's byte order, and on a little-endian machine
                // index 0 is the least significant byte.
                byte[] timeArray = BitConverter.GetBytes(timeValue);

                //move the pieces over, replacing the first 7 bytes of the Guid
                Array.Copy(timeArray, 3, guidArray, 0, 4);
                // Together with the copy above and the one below, this places bytes 3 to 6 of the
                // value at indices 0 to 3, bytes 1 to 2 at indices 4 to 5, and byte 0 at index 6.
                // Byte 7 and above of the time value are never used.
                Array.Copy(timeArray, 1, guidArray, 4, 2);
                Array.Copy(timeArray, 0, guidArray, 6, 1);
                //Sequential guids have this byte set to a fixed pattern, as opposed of those generated randomly
                guidArray[7] = 0xE0;

                // Only the first seven bytes depend on time and byte 7 is fixed, so the rest of
                // the Guid's randomness comes from the original Guid.NewGuid call.
                return new Guid(guidArray);
            }

            /// <summary>
            /// Retourne le nombre de ticks courant calculé à partir du lancement du stopwatch
            /// </summary>
            /// <returns>Ticks</returns>
            private long _getTicks()
            {
                // Elapsed stopwatch ticks are scaled by _frequencyFactor and added to the UTC
                // ticks recorded at construction. The value therefore keeps increasing even if the
                // system clock is changed later.
                return _startTime + (long)(_stopwatch.ElapsedTicks * _frequencyFactor);
            }

            /// <summary>
            /// Stopwatch utilisé pour le calcul
            /// </summary>
            private Stopwatch _stopwatch;
            /// <summary>
            /// Durée de démarrage du stopwatch
            /// </summary>
            private long _startTime;
            /// <summary>
            /// Spécifie le nombre de ticks contenus dans la propriété Frequency.
            /// </summary>
            private double _frequencyFactor;
        }

        /// <summary>
        /// Générateur basique dotnet
        /// </summary>
        sealed internal class BasicDotNetGenerator : GuidGenerator
        {
            /// <summary>
            /// Retourne un guid
            /// </summary>
            /// <returns>Guid</returns>
            internal override Guid NewGuid()
            {
                // This path gives plain random Guids with no time ordering.
                return Guid.NewGuid();
            }
        }

        #endregion

    }
}
