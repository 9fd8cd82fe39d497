/*
 * Static registry of EBlockData entries parsed from the EconomyDatas/EBlockDatas XML content, with
 * a lookup that returns the first entry matching a block. InitializeBlockdata fills the list,
 * loads the economy button texture atlas and sets IsLoad; until it has run, lookups return only
 * the default.
 */
using System;
using System.Collections.Generic;
using Engine;
using Engine.Graphics;
using Engine.Media;
using Game;
using System.Xml.Linq;

namespace EconomyAPI
{
	public static class EBlocksManager
	{
		public static bool IsLoad = false;
		public static readonly EBlockData DefaultEBlockData = new EBlockData(0);
		public static List<EBlockData> EBlocksDatas = new List<EBlockData>();
		/// <summary>
		/// Scans in load order and returns the first match, so earlier XML entries win. Content 0,
		/// or no match at all, yields the shared default, whose values are all 0 apart from
		/// absolute, which is false.
		/// </summary>
		public static EBlockData GetEBlockData(int content, int light = 0, int data=0)
		{
            if (content == 0)
            {
				return DefaultEBlockData;
            }
            foreach(EBlockData eBlockData in EBlocksDatas){
				if(eBlockData.IsSame(content, light ,data))
                {
					return eBlockData;
                }
			}
			return DefaultEBlockData;
        }
		public static void InitializeBlockdata()
		{
			//获取单方块价格数据
			foreach (XElement element in ContentManager.Get<XElement>("EconomyDatas/EBlockDatas").Elements())
			{
				// Every attribute is required: Attribute returns null for a missing one, and
				// reading its Value then throws. Each call appends to the list without clearing
				// it.
				int content = int.Parse(element.Attribute("content").Value);
				int light = int.Parse(element.Attribute("light").Value);
				int data = int.Parse(element.Attribute("data").Value);
				int money = int.Parse(element.Attribute("money").Value);
				int sellMoney = int.Parse(element.Attribute("sellMoney").Value);
				int repairMoney = int.Parse(element.Attribute("repairMoney").Value);
				int level = int.Parse(element.Attribute("level").Value);
				bool absolute = bool.Parse(element.Attribute("absolute").Value);
				EBlocksDatas.Add(new EBlockData(content, light, data, money, sellMoney, repairMoney,level, absolute));
			}
			// The parsed XML content is released before the texture atlas is loaded.
			ContentManager.Dispose("EconomyDatas/EBlockDatas");
			TextureAtlasManager.LoadTextureAtlas(ContentManager.Get<Texture2D>(
				"EconomyAtlases/EconomyButtonTexture"),
				ContentManager.Get<string>("EconomyAtlases/EconomyButton"), "Textures/EconomyAtlas/");
			IsLoad = true;
		}
	}
}
