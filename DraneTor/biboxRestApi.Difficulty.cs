using PrileDor.Component.Restapi;
using Newtonsoft.Json.Linq;
using System;

namespace DraneTor
{
	/// <summary>
	/// Bibox WebAPI
	/// </summary>
	public partial class biboxRestApi : IRestApi
	{
		/// <summary>
		/// 困难度 
		/// </summary>
		public string difficulty()
		{
			// Bibox exposes no difficulty value, so this member of IRestApi always answers with an
			// empty string, never null.
			try
			{
				return "";
			}
			catch (Exception)
			{
				return "";
			}
		}
	}
}
