/*
 * Plain data classes that LitJson maps to and from the config JSON; the property names are the
 * JSON keys, so renaming one breaks existing config files.
 */
using UnityEngine;

public class SpinnerData
{
	public SpinnerData ()
	{
	}

	public SpinnerData (string name, string path)
	{
		this.name = name;
		this.path = path;
	}

	public string name { get; set; }

	public string path { get;set; }
}

public class Setting
{
	public Setting ()
	{
	}

	public int adrate { get; set; }

	public string rateurl { get; set; }

	public string commenturl { get; set; }

	public string bannerid { get; set; }

	public string cbid { get; set; }

	public SpinnerData[] spArray { get; set; }
}
