/*
 * Contract for asynchronously turning a SwiftRequest into a SwiftResponse.
 */
using System.Threading.Tasks;

namespace MelviVex.Server
{
  public interface ISwiftHandler
  {
    Task<SwiftResponse> Process(SwiftRequest request);
  }
}
