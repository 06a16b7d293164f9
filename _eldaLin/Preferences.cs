/*
 * Static facade over Properties.Settings.Default, the single store the keypad reads and writes its
 * options through. Setters change only the in-memory settings, which persist when Settings.Save is
 * called. The initial-position mode is stored as the enum member's name and parsed back when read.
 */
using System;
using System.Windows;

namespace _eldaLin
{
    public class Preferences
    {
        public enum eInitialPosition
        {
            NextToInputCursor = 1,
            NearToMouseCursor = 2,
            LastPosition = 3,
        }

        /// <summary>
        /// A yes/no view of the three-way mode. Setting false always selects LastPosition, so
        /// NearToMouseCursor can't be chosen through this property.
        /// </summary>
        static public bool NextToInputCursor
        {
            get
            {
                return InitialPosition == eInitialPosition.NextToInputCursor;
            }
            set
            {
                if (value)
                    InitialPosition = eInitialPosition.NextToInputCursor;
                else
                    InitialPosition = eInitialPosition.LastPosition;
            }
        }

        /// <summary>
        /// Matches the stored string against each member's name. A missing or unknown value yields
        /// NextToInputCursor and leaves the stored string unchanged.
        /// </summary>
        static public eInitialPosition InitialPosition
        {
            get
            {
                eInitialPosition DefaultPosition = eInitialPosition.NextToInputCursor;
                string Position = Properties.Settings.Default.InitialPosition;
                 foreach (eInitialPosition i in Enum.GetValues(typeof(eInitialPosition)))
                {
                    if (i.ToString() == Position)
                        return i;
                }
                return DefaultPosition;
            }
            set
            {
                Properties.Settings.Default.InitialPosition = value.ToString();
            }
        }

        static public Point Position
        {
            get
            {
                return Properties.Settings.Default.Position;
            }
            set
            {
                Properties.Settings.Default.Position = value;
            }
        }

        static public bool AutoHide
        {
            get
            {
                return Properties.Settings.Default.AutoHide;
            }
            set
            {
                Properties.Settings.Default.AutoHide = value;
            }
        }

        static public bool MoveMouseOntoWindow
        {
            get
            {
                return Properties.Settings.Default.MoveMouseOntoWindow;
            }
            set
            {
                Properties.Settings.Default.MoveMouseOntoWindow = value;
            }
        }

        static public Point Size
        {
            get
            {
                return Properties.Settings.Default.Size;
            }
            set
            {
                Properties.Settings.Default.Size = value;
            }
        }
    }

    /// <summary>
    /// Build version constants kept as strings.
    /// </summary>
    public class Version
    {
        public const string AssemblyVersion = "1.2.20036.14646";
        public const string AssemblyFileVersion = "1.2.20036.14646";
    }
}
