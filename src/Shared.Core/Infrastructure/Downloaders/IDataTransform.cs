using System.Runtime.InteropServices;

namespace Shared.Core.Infrastructure.Downloaders
{
    /// <summary>
    /// IDataTransform serves as a transformer for a data download operation
    /// </summary>
    [Guid("149FBC5E-E86C-5DEB-531D-D16718FED9DA")]
    public interface IDataTransform
    {
        /// <summary>
        /// Takes in a string and returns a ResponseData object. Must be overridden by IDataTransformer
        /// </summary>
        /// <param name="data">A string to be transformed into a ResponseData object</param>
        /// <returns>A ResponseData object representing the transformed data</returns>
        ResponseData TransformData(string data);
    }
}
