/*
 * Copies the message, target and clothe entries of a dictionary source into read-only strings;
 * Convert.ToString turns a null entry into an empty string.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class FukidashiType
{
    public FukidashiType(object source)
    {
        IDictionary item = source as IDictionary;
        Message = Convert.ToString(item["message"]);
        Target = Convert.ToString(item["target"]);
        Clothe = Convert.ToString(item["clothe"]);
    }
    public string Message { get; private set; }
    public string Target { get; private set; }
    public string Clothe { get; private set; }
}
