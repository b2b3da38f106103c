/*
 * Builds two textures from a grid-shaped character sheet. The first is a strip of the characters
 * sorted left to right by average grayscale. The second is a one-row lookup that maps each
 * brightness level to the normalised index of a character in that strip. Calculate runs on Start
 * or from the inspector. It cuts the sheet into cells, sorts them, keeps both textures in public
 * fields and writes each as a PNG under the project's data path. The source texture must be
 * readable for GetPixels.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class ASCIICalculator : MonoBehaviour
{

    public Texture2D ASCIITexure;
    [Range(1, 256)]
    public int CharactersPerRow;
    [Range(1, 256)]
    public int CharactersPerColumn;

    public Texture2D ASCIISorted;
    public Texture2D ASCIILookup;
    [Header("Lookup Texture")]
    [Range(8, 4096)]
    public int LookupSize = 256;

    void Start()
    {
        Calculate();
    }

    [ExposeInEditor(RuntimeOnly = false)]
    public void Calculate()
    {
        // Integer division drops any leftover pixels at the right or top edge of the sheet.
        int characterHeight = ASCIITexure.height / CharactersPerColumn;
        int characterWidth = ASCIITexure.width / CharactersPerRow;

        // 1. Breaking it down
        List<Color[]> characters = new List<Color[]>();
        for (int i = 0; i < CharactersPerRow; i++)
        {
            for (int j = 0; j < CharactersPerColumn; j++)
            {
                // Cells are read column by column from the bottom-left. This order only matters
                // for characters of equal grayscale, because OrderBy is stable.
                Color[] character = ASCIITexure.GetPixels(i * characterWidth, j * characterHeight, characterWidth, characterHeight);
                characters.Add(character);
            }
        }


        // 2. Calculating the average grayscale
        System.Func<Color[], float> characterGrayscale = (Color[] character) =>
            {
                return (character.Average(color => color.grayscale));
            };


        // 3. Sorting Characters
        characters = characters.OrderBy(characterGrayscale).ToList();

        // 4. Creating Texture
        ASCIISorted = new Texture2D(characterWidth * characters.Count, characterHeight);
        ASCIISorted.filterMode = FilterMode.Point;
        ASCIISorted.wrapMode = TextureWrapMode.Clamp;
        ASCIISorted.anisoLevel = 0;

        for (int i = 0; i < characters.Count; i++)
        {
            ASCIISorted.SetPixels(i * characterWidth, 0, characterWidth, characterHeight, characters[i]);
        }

        ASCIISorted.Apply();

        byte[] b = ASCIISorted.EncodeToPNG();
        File.WriteAllBytes(Application.dataPath + "/TalbeLio/ASCII/Textures/" + name + ".png", b);

        // 5. Lookup Texture
        ASCIILookup = new Texture2D(LookupSize, 1);
        ASCIILookup.filterMode = FilterMode.Point;
        ASCIILookup.wrapMode = TextureWrapMode.Clamp;
        ASCIILookup.anisoLevel = 0;

        for (int i = 0; i < LookupSize; i++)
        {
            // the value of the pixel (from 0 to 1)
            float luminosity = (float)i / (float)(LookupSize - 1);

            // Picks the brightest character whose grayscale does not exceed this level. At level 0
            // this needs a character of grayscale 0, such as a blank cell, or Last finds no match
            // and throws.
            int characterIndex = characters.IndexOf(characters.Last(character => characterGrayscale(character) <= luminosity));

            // Example: with 95 characters, index 47 becomes 47/94 = 0.5, a position in the sorted
            // strip.
            float characterValue = (float)characterIndex / (float)(characters.Count - 1);
            Color value = new Color(characterValue, characterValue, characterValue);

            ASCIILookup.SetPixel(i, 0, value);
        }

        ASCIILookup.Apply();

        b = ASCIILookup.EncodeToPNG();
        File.WriteAllBytes(Application.dataPath + "/TalbeLio/ASCII/Textures/" + name + "_lookup.png", b);
    }

}
