/*
 * Converts a DateTime to and from its ToBinary long, which keeps its Kind, so it can be stored as
 * a JSON number.
 */
using UnityEngine;
using MiniJSON;
using System;

public static class DateTimeSerializer
{
	public static object Serialize(DateTime date)
	{
		return date.ToBinary();
	}

	public static DateTime Deserialize(object o)
	{
		return DateTime.FromBinary (Convert.ToInt64 (o));
	}
}
