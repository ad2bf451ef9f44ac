// Stand-in for ABP's Volo.Abp.Ddd.Application.Contracts: result/request DTOs and the application service marker.
namespace Volo.Abp.Application.Dtos
{
    public class ListResultDto<T>
    {
        public IReadOnlyList<T> Items { get; set; } = new List<T>();
        public ListResultDto() { }
        /// <summary>
        /// Null items stay null here, whereas ABP's Items getter returns an empty list instead.
        /// </summary>
        public ListResultDto(IReadOnlyList<T> items) { Items = items; }
    }

    public class PagedResultDto<T> : ListResultDto<T>
    {
        public long TotalCount { get; set; }
        public PagedResultDto() { }
        public PagedResultDto(long totalCount, IReadOnlyList<T> items) : base(items) { TotalCount = totalCount; }
    }

    public class PagedResultRequestDto
    {
        public int MaxResultCount { get; set; } = 10;
        public int SkipCount { get; set; }
    }
}

namespace Volo.Abp.Application.Services
{
    public interface IApplicationService { }
}
