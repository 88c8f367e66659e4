/*
 * Returns a list of long Ids, whereas SaveGroupCodesReq sends int ids.
 */
using Framework.Definitions.Transform;
using System.Collections.Generic;

namespace Common.Message.GroupCategoryCodeMessages
{
    public class SaveGroupCodesRes : TransformResponseBase
    {
        public List<long> Ids { get; set; }
    }
}
