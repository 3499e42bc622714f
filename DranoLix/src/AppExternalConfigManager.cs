/*
 * Reads INI settings from a file path or a stream with IniParser and keeps the last parsed IniData
 * for lookups by section and key. Both Parse overloads and GetValues catch every exception, print
 * its stack trace and return false or null instead of throwing.
 */
using IniParser;
using IniParser.Model;
using System.IO;
using System;

public class AppExternalConfigManager
{
    protected FileIniDataParser parser = new FileIniDataParser();
    protected IniData data;

    public bool Parse(string filePath)
    {
        bool ret = false;
        try
        {
            data = parser.ReadFile(filePath);
            ret = true;
        }
        catch (Exception e)
        {
            // A failed read never assigns data, so any earlier parse stays in place with only its
            // comments removed.
            data?.ClearAllComments();
            Console.WriteLine(e.StackTrace);
        }
        return ret;
    }

    public bool Parse(Stream stream)
    {
        bool ret = false;
        try
        {
            StreamReader streamReader = new StreamReader(stream);
            data = parser.ReadData(streamReader);

            ret = true;
        }
        catch (Exception e)
        {
            Console.WriteLine(e.StackTrace);
        }
        return ret;
    }

    public IniData Values
    {
        get
        {
            return data;
        }
    }

    public string GetValues(string sectionName, string parameterName)
    {
        string ret = null;
        try
        {
            // Before any successful Parse, or when a lookup throws, the exception is caught and
            // the method returns null.
            ret = data[sectionName][parameterName];
        }
        catch (Exception e)
        {
            Console.WriteLine(e.StackTrace);
        }
        return ret;
    }
}
