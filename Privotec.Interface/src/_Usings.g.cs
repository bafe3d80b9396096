#pragma warning disable CS8019
global using Privotec.Interface;
global using Privotec.Interface.Rpc;
global using Privotec.UI;
global using Privotec.Util;
global using System;
global using System.Collections.Generic;
global using System.ComponentModel;
global using System.Data;
global using System.IO;
global using System.Linq;
global using System.Threading;
#pragma warning restore CS8019
