using System.Collections.Generic;

namespace CalteTor.Application.Services
{
    public interface IShellService
    {
        /// <summary>
        /// Plug-ins add their configuration views here.
        /// </summary>
        ICollection<object> PluginsView { get; }
    }
}
