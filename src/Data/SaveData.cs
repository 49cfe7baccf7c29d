/*
 * Stores the player's blood count and two owned-item flag lists in one text file under Unity's
 * persistent data path. Constructing the object reads and parses the file if it exists, and Save
 * rewrites it whole. The format is three '#'-terminated fields: blood 250, weapons [true,false]
 * and backgrounds [true] become "250#10#1#", and each flag list is rebuilt index for index on
 * load.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;



namespace ZalbeTix.Data
{
    public class SaveData
    {
        public static string savePath = Path.Combine(Application.persistentDataPath, "savedata.dat");
        /// <summary>
        /// Field contents are only digits, so any non-digit separator keeps Split from cutting
        /// inside a field.
        /// </summary>
        private const char seperator = '#';


        /// <summary>
        /// Set true only when a third field is present, so a file that stops before the backgrounds
        /// field counts as no save even though blood and weapons were read.
        /// </summary>
        public bool containsLoadedData;

        public int blood;
        public List<bool> ownedWeapons = new List<bool>();
        public List<bool> ownedBackgrounds = new List<bool>();



        public SaveData()
        {   
            if (!File.Exists(savePath))
            {
                containsLoadedData = false;
            }
            else
            {
                // Loads save file and parses into save data.
                using (StreamReader reader = new StreamReader(savePath))
                {
                    string str = reader.ReadToEnd();
                    string[] seperateData = str.Split(seperator);

                    // Blood
                    if (seperateData.Length > 0 && seperateData[0].Length > 0)
                    {
                        // int.Parse throws on non-numeric text, and the exception leaves the
                        // constructor.
                        blood = int.Parse(seperateData[0]);
                    }

                    // OwnedWeapons
                    if (seperateData.Length > 1)
                    {
                        for (int i = 0; i < seperateData[1].Length; i++)
                        {
                            // Any character other than '1' loads as false.
                            ownedWeapons.Add((seperateData[1][i] == '1') ? true : false);
                        }
                    }

                    // OwnedBackgrounds
                    if (seperateData.Length > 2)
                    {
                        for (int i = 0; i < seperateData[2].Length; i++)
                        {
                            ownedBackgrounds.Add((seperateData[2][i] == '1') ? true : false);
                        }

                        containsLoadedData = true;
                    }
                }
            }
        }



        public void Save()
        {
            using (StreamWriter writer = new StreamWriter(savePath))
            {
                // Blood
                writer.Write(blood);
                writer.Write(seperator);

                // OwnedWeapons
                foreach (bool bit in ownedWeapons)
                {
                    writer.Write((bit) ? '1' : '0');
                }
                writer.Write(seperator);

                // OwnedBackgrounds
                foreach (bool bit in ownedBackgrounds)
                {
                    writer.Write((bit) ? '1' : '0');
                }
                // The trailing separator makes Split return a fourth, empty field on load, which
                // the parser ignores.
                writer.Write(seperator);
            }
        }



        /// <summary>
        /// Builds a readable listing for logging, showing each flag with its index.
        /// </summary>
        public override string ToString()
        {
            string str = "Save Data: " + System.Environment.NewLine;
            str += "Blood: " + blood + System.Environment.NewLine;

            // OwnedWeapons
            str += "Owned Weapons: " + System.Environment.NewLine;
            for (int i = 0; i < ownedWeapons.Count; i++)
            {
                str += "   " + i + ": " + ownedWeapons[i] + System.Environment.NewLine;
            }
            str += System.Environment.NewLine;

            // OwnedBackgrounds
            str += "Owned Backgrounds: " + System.Environment.NewLine;
            for (int i = 0; i < ownedBackgrounds.Count; i++)
            {
                str += "   " + i + ": " + ownedBackgrounds[i] + System.Environment.NewLine;
            }
            str += System.Environment.NewLine;

            return str;
        }
    }
}
