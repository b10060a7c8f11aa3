using System;

namespace AutoManager_core
{
    /// <summary>
    /// Holds when and how often an entry repeats. The "unset" markers are odometer -1, a zero
    /// TimeSpan and the 27 July 1977 end date, and Reset restores all three.
    /// </summary>
    public class Repetition
    {
        #region Membres privés

            /// <summary>
            /// Intervalle temporel de répétition
            /// </summary>
            private TimeSpan timespan;
            /// <summary>
            /// Répétition kilométrique
            /// </summary>
            private double odometer = -1;
            /// <summary>
            /// Kilomètre maximal
            /// </summary>
            private double odometermax = -1;
            /// <summary>
            /// Date/heure maximale
            /// </summary>
            private DateTime datetimemax = new DateTime(1977, 7, 27);
            /// <summary>
            /// Mode de calcul des répétitions
            /// </summary>
            private RepetitionModes mymode = RepetitionModes.Once;

        #endregion

        #region Modes de répétition

            /// <summary>
            /// Dit comment calculer la répétition
            /// </summary>
            public enum RepetitionModes
            {
                /// <summary>
                /// Par semaines exactes à partir de la date de début
                /// </summary>
                Weekly,
                /// <summary>
                /// Par mois exacts à partir de la date de début
                /// </summary>
                Monthly,
                /// <summary>
                /// Par années complètes à partir de la date de début
                /// </summary>
                Yearly,
                /// <summary>
                /// Par kilomètres à partir du premier kilométrage donné à
                /// l'objet.
                /// </summary>
                Odometerly,
                /// <summary>
                /// Par intervalle de temps indépendant du calendrier
                /// </summary>
                ByTimeSpan,
                /// <summary>
                /// Jamais
                /// </summary>
                Once
            }

            #endregion

        #region Constructeurs

        /// <summary>
        /// Constructeur par défaut; initialise toutes les valeurs à des valeurs
        /// nulles de façon à ce que la répétition n'ait pas lieu.
        /// </summary>
        public Repetition()
        {
            // Reset runs first so every field starts at its "unset" marker before the mode is
            // chosen.
            Reset();
            mymode = RepetitionModes.Once;
        }
        /// <summary>
        /// Constructeur spécifiant le mode.
        /// </summary>
        /// <param name="mode"></param>
        public Repetition(RepetitionModes mode)
        {
            Reset();
            mymode = mode;
        }
        /// <summary>
        /// Constructeur prenant un nombre n de km à répéter, répétant par
        /// unité de kilométrage.
        /// </summary>
        /// <param name="odo"></param>
        public Repetition(double odo)
        {
            // Without Reset the time and date fields would keep their field initialisers. Reset
            // makes this constructor match the others.
            Reset();
            SetOdometer(odo);
            mymode = RepetitionModes.Odometerly;
        }
        /// <summary>
        /// Constructeur prenant un intervalle de temps et répétant par
        /// unité de temps.
        /// </summary>
        /// <param name="ts"></param>
        public Repetition(TimeSpan ts)
        {
            Reset();
            SetTimeSpan(ts);
            mymode = RepetitionModes.ByTimeSpan;
        }
        /// <summary>
        /// Constructeur complet prenant les trois variables
        /// </summary>
        /// <param name="odo"></param>
        /// <param name="ts"></param>
        /// <param name="mode"></param>
        public Repetition(double odo, TimeSpan ts, RepetitionModes mode)
        {
            // Only the maximums stay at their markers here. The odometer value is stored as given,
            // so passing -1 yields "no odometer repetition".
            Reset();
            odometer = odo;
            timespan = ts;
            mymode = mode;
        }

        #endregion

        #region Membres publics

            #region Kilométrage

                /// <summary>
                /// Modifie la répétition kilométrique de l'objet Repetition
                /// </summary>
                /// <param name="odo"></param>
                public void SetOdometer(double odo)
                {
                    odometer = odo;
                }
                /// <summary>
                /// Retourne le nombre de km à répéter
                /// </summary>
                public double Odometer
                {
                    get
                    {
                        return odometer;
                    }
                }
                /// <summary>
                /// Met à jour le kilométrage maximum
                /// </summary>
                /// <param name="odo"></param>
                public void SetOdometerMaximum(double odo)
                {
                    odometermax = odo;
                }
                /// <summary>
                /// Retourne le kilométrage maximum
                /// </summary>
                public double OdometerMaximum
                {
                    get
                    {
                        return odometermax;
                    }
                }
                /// <summary>
                /// Réinitialise les valeurs relatives au kilométrage
                /// </summary>
                public void ResetOdometer()
                {
                    // -1 is the marker read by IsOdometerRepetition and IsOdometerEnded.
                    odometer = -1;
                    odometermax = -1;
                }

            #endregion

            #region Intervalle de temps

                /// <summary>
                /// Modifie la répétition temporelle de l'objet Repetition
                /// </summary>
                /// <param name="ts"></param>
                public void SetTimeSpan(TimeSpan ts)
                {
                    timespan = ts;
                }
                /// <summary>
                /// Retourne l'intervalle de temps à répéter
                /// </summary>
                public TimeSpan TimeSpan
                {
                    get
                    {
                        return timespan;
                    }
                }
                /// <summary>
                /// Réinitialise les valeurs relatives à l'intervalle de temps
                /// </summary>
                public void ResetTimeSpan()
                {
                    // A zero span is the marker read by IsTimeSpanRepetition.
                    timespan = new TimeSpan();
                }

            #endregion

            #region DateTime maximum

                /// <summary>
                /// Met à jour la date/heure maximale
                /// </summary>
                /// <param name="dtmax"></param>
                public void SetDateTimeMaximum(DateTime dtmax)
                {
                    datetimemax = dtmax;
                }
                /// <summary>
                /// Retourne la date/heure maximale de la répétition
                /// </summary>
                public DateTime DateTimeMaximum
                {
                    get
                    {
                        return datetimemax;
                    }
                }

            #endregion

            #region Diverses propriétés booléennes sur la répétition

                /// <summary>
                /// Retourne vrai si une répétition kilométrique a été mise en
                /// place.
                /// </summary>
                public bool IsOdometerRepetition
                {
                    get
                    {
                        // Only exactly -1 means "not set". Any other value, including other
                        // negatives, counts as an odometer repetition.
                        if (odometer != -1)
                        {
                            return true;
                        }
                        return false;
                    }
                }
                /// <summary>
                /// Vérifie si une répétition temporelle a été mise en place.
                /// </summary>
                public bool IsTimeSpanRepetition
                {
                    get
                    {
                        // A zero span means "not set", so a zero interval cannot be told apart
                        // from no time repetition.
                        if (timespan.Ticks != 0)
                        {
                            return true;
                        }
                        return false;
                    }
                }
                /// <summary>
                /// Retourne true si une valeur de fin de transaction périodique
                /// à date a été donnée.
                /// </summary>
                public bool IsDateTimeEnded
                {
                    get
                    {
                        // The 27 July 1977 date set by Reset means "no end date". Only year, month
                        // and day are compared, so any time on that day also counts as no end.
                        if (datetimemax.Year == 1977 && datetimemax.Month == 7 && datetimemax.Day == 27)
                        {
                            return false;
                        }
                        return true;
                    }
                }
                /// <summary>
                /// Retourne true si une valeur de fin de transaction périodique
                /// en odomètre a été donnée.
                /// </summary>
                public bool IsOdometerEnded
                {
                    get
                    {
                        // Unlike IsOdometerRepetition, this tests for zero or more. A maximum of 0
                        // counts as an end, and any negative value counts as none.
                        if (odometermax >= 0)
                        {
                            return true;
                        }
                        return false;
                    }
                }
                /// <summary>
                /// Modifie ou retourne le mode de répétition.
                /// </summary>
                public RepetitionModes Mode
                {
                    get
                    {
                        return mymode;
                    }
                    set
                    {
                        mymode = value;
                    }
                }

            #endregion

            /// <summary>
            /// Réinitialise les valeurs de la répétition.
            /// </summary>
            public void Reset()
            {
                ResetOdometer();
                ResetTimeSpan();
                // This must be the same date that IsDateTimeEnded treats as "no end".
                datetimemax = new DateTime(1977, 7, 27);
            }

        #endregion

        #region String

            public override string ToString()
            {
                // ByTimeSpan and any value outside the enum fall through to the empty string.
                if (Mode == RepetitionModes.Once)
                {
                    return Config.Language.Translate ("一次");
                }
                else if (Mode == RepetitionModes.Odometerly)
                {
                    // The "X" in the translated text is replaced by the distance. For example,
                    // with Odometer 5000 the "X" becomes "5000".
                    return Config.Language.Translate ("在每个 X").Replace("X", Odometer.ToString());
                }
                else if (Mode == RepetitionModes.Monthly)
                {
                    return Config.Language.Translate ("每月");
                }
                else if (Mode == RepetitionModes.Weekly)
                {
                    return Config.Language.Translate ("每周");
                }
                else if (Mode == RepetitionModes.Yearly)
                {
                    return Config.Language.Translate ("每年");
                }
                return "";
            }

        #endregion

        #region Sauvegardes de la répétition

            /// <summary>
            /// Retourne les infos de la répétition sous forme de table DB en
            /// string.
            /// </summary>
            /// <returns></returns>
            public string ToStringDB()
            {
                // Ligne DB
                return "'REPETITION';'" +
                    Core.PrepareForSave(odometer) + "';'" +
                    Core.PrepareForSave(timespan.Days) + "';'" +
                    (int)mymode + "';'" +
                    Core.PrepareForSave(datetimemax) + "';'" +
                    Core.PrepareForSave(odometermax) + 
                    "'";
            }
            /// <summary>
            /// Retourne une nouvelle répétition analysée d'une chaîne de
            /// texte.
            /// </summary>
            /// <param name="str"></param>
            /// <returns></returns>
            public static Repetition ParseStringDB(string str)
            {
                // Séparateur DB
                string sep = ";";
                // Split runs outside the try block, so a null string throws NullReferenceException
                // rather than FormatException. Fields beyond the sixth are ignored.
                string[] tableau = str.Split(sep.ToCharArray());

                try
                {
                    // Quotes are trimmed because ToStringDB wraps every field in single quotes.
                    // Field order 1 to 5 must match the order ToStringDB writes.
                    if (tableau[0].Trim(new char[] { '\'' }).CompareTo("REPETITION") == 0)
                    {
                        double o = Core.PrepareDoubleFromLoad(tableau[1].Trim(new char[] { '\'' }));
                        // ToStringDB stores only timespan.Days. A 1 day 12 hour interval saves as
                        // 1 and reloads as exactly 1 day, so the hours are lost.
                        int t = Core.PrepareIntegerFromLoad(tableau[2].Trim(new char[] { '\'' }));
                        // The mode is stored as its integer position in the enum. Reordering or
                        // inserting members changes how saved rows load. The integer is not
                        // range-checked.
                        RepetitionModes m = (RepetitionModes)Core.PrepareIntegerFromLoad(tableau[3].Trim(new char[] { '\'' }));
                        DateTime d = Core.PrepareDateTimeFromLoad(tableau[4].Trim(new char[] { '\'' }));
                        double odomax = Core.PrepareDoubleFromLoad(tableau[5].Trim(new char[] { '\'' }));
                        // The maximums are applied after construction because the constructor's
                        // Reset would overwrite them with the markers.
                        Repetition r = new Repetition(o, new TimeSpan(t, 0, 0, 0), m);
                        r.SetDateTimeMaximum (d);
                        r.SetOdometerMaximum (odomax);
                        return r;
                    }
                    // This covers the case where the first field is not REPETITION.
                    throw new FormatException();
                }
                catch (Exception)
                {
                    // Any failure, such as fewer than six fields or a value that cannot be parsed,
                    // is reported as FormatException, and the original exception is discarded.
                    throw new FormatException();
                }
            }

        #endregion
    }
}
