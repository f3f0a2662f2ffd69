// Namespaces that files of this tree import (using) but whose contents are not part of it; declared
// so that the imports resolve.
namespace Obvolix.Views.Common.Home { }
namespace Obvolix.Views.Classes { }
namespace Obvolix.Models.Pedagogy { }
namespace Obvolix.Messages { }
namespace Obvolix.Effects { }
namespace Obvolix.DTO { }
namespace Obvolix.Custom { }
namespace Obvolix.Users { }
