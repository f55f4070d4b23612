/*
 * Shapes a paged news response: NewsResponseDto inherits status_code, errors and a NewsDto[] data
 * payload from ResponseDto<T>, and adds meta, whose pagination carries total, count, per_page,
 * current_page and total_pages.
 */
namespace Core.Dto
{
	// ReSharper disable InconsistentNaming
	public class NewsDto
	{
		public int news_post_id { get; set; }
		public string title { get; set; }
		public string type { get; set; }
		public string content { get; set; }
		public string image { get; set; }
		public long created_at { get; set; }
	}

	public class Pagination
	{
		public int total { get; set; }
		public int count { get; set; }
		public int per_page { get; set; }
		public int current_page { get; set; }
		public int total_pages { get; set; }
	}

	public class Meta
	{
		public Pagination pagination { get; set; }
	}

	public class NewsResponseDto : ResponseDto<NewsDto[]>
	{
		public Meta meta { get; set; }
	}
}
