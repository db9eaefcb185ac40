using Newtonsoft.Json.Linq;
using NLog;
using DraneTor.Entity;
using DraneTor.Common;

namespace DraneTor
{
    public partial class ZBRestApi : IRestApi
    {
    }
}
