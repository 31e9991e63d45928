/*
 * Holds an author's texture metadata: the metadata date in UTC and the texture count, settable
 * only inside this assembly.
 */
using System;
using System.Xml.Serialization;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Utils;

namespace PELRIMEX.Core.DAO.XmlDAO
{
	internal class XmlAuthorTexturesInfo : IAUTHOR_TEXTURES_INFO
	{
		public IAUTHOR Author
		{
			get;
			internal set;
		}

		public DateTime MetadataDateUTC
		{
			get;
			internal set;
		}

		public int TexturesCount
		{
			get;
			internal set;
		}
	}
}
