/*
 * One page of OperationsDto records with page number, page size and a length, plus the Resource
 * link and generation time.
 */
using TalroRo.Models.JsOperations;
using System.Collections.Generic;

namespace TalroRo.Models.API
{
    public class ApiJsonJsOperationsCollectionPaged : Resource
    {
        public int Size { get; set; }
        public int Page { get; set; }
        public int Length { get; set; }
        public List<OperationsDto> Items { get; set; }
    }
}
