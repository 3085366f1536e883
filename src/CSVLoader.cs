using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;

public class CSVLoader
{
    public static void LoadCSV()
    {
        LoadCSV("");
    }
    /// <summary>
    /// Line 0 is taken as a header and skipped; the first column of every other row becomes the
    /// key, so a repeated key throws from Dictionary.Add.
    /// </summary>
    public static Dictionary<string, string[]> LoadCSV(string filePath)
    {
        TextAsset binAsset = null;
        string fulltext = null;
        List<string[]> data = null;
        Dictionary<string, string[]> csvDatas = new Dictionary<string, string[]>();

        // 파일 읽기
        if (filePath == "")
        {
            // An empty path names no file, so the table is empty.
            fulltext = "";
        }
        else
        { 
            binAsset = Resources.Load(filePath) as TextAsset;
            // Resources.Load returns null for a missing path, and .text then throws.
            fulltext = binAsset.text; 
        }  

        // The rows are read as LoadCSVtoList reads them, so no cell keeps a '\r' and a trailing
        // newline adds no row keyed by an empty string.
        data = LoadCSVtoList(fulltext);

        for (int j = 0; j < data.Count; j++)
        {
            csvDatas.Add(data[j][0], data[j]);
        }

        return csvDatas;
    }

    public static List<string[]> LoadCSVtoList(string text)
    {
        string fulltext = text;
        List<string[]> data = new List<string[]>();

        // Normalises line endings and trims first, so a trailing newline adds no empty row and no
        // cell keeps a '\r'.
        fulltext = fulltext.Replace( "\r\n", "\n" );
        fulltext = fulltext.Trim();

        // 라인 단위로 분리
        string[] lines = fulltext.Split('\n');
        for (int i = 1; i < lines.Length; ++i)
        {
            data.Add(lines[i].Split(','));
        }

        return data;
    }

    public static Dictionary<string, object> LoadJson(string json, bool JsonisFilepath = false)
    {
        if (JsonisFilepath == true)
        {
            TextAsset file = Resources.Load(json) as TextAsset;
            // The cast yields null when the root JSON value is not an object.
            return JsonReader.Deserialize(file.text) as Dictionary<string, object>;
        }
        else // loadJson is json data...
        {
            return JsonReader.Deserialize(json) as Dictionary<string, object>;
        }
    }



}
