using LiteDB;
using Newtonsoft.Json;

namespace VelmeLia.Core.Models
{
	public class Banco
	{
		[BsonId(false)]
		[JsonProperty("iBancoId")]
		public int Id { get; set; }

		[JsonProperty("sDescricao")]
		public string Nome { get; set; }
	}
}
