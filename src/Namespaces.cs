// Namespaces that src names only in `using` lines. They hold nothing the present code uses
// (RaldeZa holds SE, in SE.cs); declaring them lets the using lines resolve.
namespace Master { }
namespace Gz.Masterdata { }
namespace LC.Client.AssetBundle { }
namespace LC.Client.WrapAPI { }
namespace LC.Client.Enums.Types { }
namespace GuardianConnect.SDK.VO { }
namespace GuardianConnect.SDK.VO.Base { }
namespace GuardianConnect.Define { }
namespace Guild { }
namespace Message { }
namespace Network { }
namespace Elements { }
namespace DataContext { }
namespace ClientDataDefine { }
namespace ExtensionsEnum { }
namespace MaterialTest { }
namespace Guardians { }
namespace Repository { }
