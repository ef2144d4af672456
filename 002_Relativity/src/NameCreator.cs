/*
 * Builds random ship and planet names from a System.Random that the caller passes in: both methods
 * join one capitalised syllable with one to three lowercase syllables, then add optional endings,
 * a word or a number for ships, "dia" and/or a number for planets. The same Random state yields
 * the same name.
 */
using UnityEngine;
using System;

public class NameCreator
{
    const int numA = 22;
    /// <summary>
    /// PartsACap holds the capitalised form of the syllable at the same index in PartsA, so both
    /// arrays must stay numA long and aligned.
    /// </summary>
    string[] PartsA = new string[numA];
    string[] PartsACap = new string[numA];

    const int numB = 10;
    string[] PartsB = new string[numB];

    public NameCreator()
    {
        PartsA[0] = "baa";
        PartsA[1] = "la";
        PartsA[2] = "too";
        PartsA[3] = "ca";
        PartsA[4] = "de";
        PartsA[5] = "el";
        PartsA[6] = "fa";
        PartsA[7] = "ge";
        PartsA[8] = "ha";
        PartsA[9] = "jo";
        PartsA[10] = "ke";
        PartsA[11] = "le";
        PartsA[12] = "mo";
        PartsA[13] = "ma";
        PartsA[14] = "ni";
        PartsA[15] = "oo";
        PartsA[16] = "pes";
        PartsA[17] = "re";
        PartsA[18] = "soo";
        PartsA[19] = "ta";
        PartsA[20] = "vo";
        PartsA[21] = "zaa";

        PartsACap[0] = "Baa";
        PartsACap[1] = "La";
        PartsACap[2] = "Too";
        PartsACap[3] = "Ca";
        PartsACap[4] = "De";
        PartsACap[5] = "El";
        PartsACap[6] = "Fa";
        PartsACap[7] = "Ge";
        PartsACap[8] = "Ha";
        PartsACap[9] = "Jo";
        PartsACap[10] = "Ke";
        PartsACap[11] = "Le";
        PartsACap[12] = "Mo";
        PartsACap[13] = "Ma";
        PartsACap[14] = "Ni";
        PartsACap[15] = "Oo";
        PartsACap[16] = "Pes";
        PartsACap[17] = "Re";
        PartsACap[18] = "Soo";
        PartsACap[19] = "Ta";
        PartsACap[20] = "Vo";
        PartsACap[21] = "Zaa";

        PartsB[0] = "Spinner";
        PartsB[1] = "Launcher";
        PartsB[2] = "Lady";
        PartsB[3] = "Flower";
        PartsB[4] = "Emperor";
        PartsB[5] = "Explorer";
        PartsB[6] = "Protector";
        PartsB[7] = "Victory";
        PartsB[8] = "Sprinter";
        PartsB[9] = "Prowler";
    }

    public string CreateShipName(System.Random randGen)
    {
        string name = string.Empty;

        // Random.Next excludes its upper bound, so this gives 1 to 3 lowercase syllables after the
        // capital one, e.g. 2 gives "Ca"+"le"+"oo" = "Caleoo".
        int numParts = randGen.Next(1, 4);

        int p = randGen.Next(0, numA);

        name += PartsACap[p];
        for (int j = 0; j < numParts; j++)
        {
            p = randGen.Next(0, numA);
            name += PartsA[p];
        }
        // FINAL TAG
        float tagCase = (float)(randGen.NextDouble());

        if (tagCase < 0.5f)
        {
            p = randGen.Next(0, numB);

            name += " " + PartsB[p];
        }
        else if (tagCase < 0.7f)
        {
            int i = randGen.Next(2, 8);

            name += " " + i;
        }
        // doing nothing to the name 30% of the time :|

        return name;
    }

    public string CreatePlanetName(System.Random randGen)
    {
        string name = string.Empty;

        int numParts = randGen.Next(1, 4);

        int p = randGen.Next(0, numA);

        name += PartsACap[p];
        for (int j = 0; j < numParts; j++)
        {
            p = randGen.Next(0, numA);
            name += PartsA[p];
        }
        // FINAL TAG
        float tagCase = (float)(randGen.NextDouble());

        // About 30% of planet names get "dia" glued onto the last syllable.
        if (tagCase < 0.3f)
        {
            p = randGen.Next(0, numB);

            name += "dia";
        }

        // A second, independent draw adds a number 2 to 7 about 40% of the time, so both endings
        // can appear together, e.g. "Caleoodia 4".
        tagCase = (float)(randGen.NextDouble());

        if (tagCase < 0.4f)
        {
            int i = randGen.Next(2, 8);

            name += " " + i;
        }

        return name;
    }
}
