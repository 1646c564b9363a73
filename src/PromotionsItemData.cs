/*
 * Holds one promotion's name, description and image URL as a serializable data record.
 */
using System;

[Serializable]
public class PromotionsItemData
{
	public string Name;
	public string Description;
	public string ImageURL;
}
