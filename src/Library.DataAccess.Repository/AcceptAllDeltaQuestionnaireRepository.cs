using TELRIREX.Library.DataAccess.Repository.Interfaces;

namespace TELRIREX.Library.DataAccess.Repository
{
    /// <summary>
    /// Registered by the publish job; nothing in it is called there.
    /// </summary>
    public class AcceptAllDeltaQuestionnaireRepository : IAcceptAllDeltaQuestionnaireRepository
    {
    }
}
