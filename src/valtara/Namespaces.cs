// Namespaces that UserApiClient's using directives name and that hold none of the classes this
// build has; declared empty so that those first-commit lines stay.
namespace valtara.DataAccess.CustomException { }
namespace valtara.Database.Models { }
namespace valtara.Database.User { }
namespace valtara.DataAccess.ResultStateHandler { }
namespace valtara.DataAccess.Common.LoggerManager { }
