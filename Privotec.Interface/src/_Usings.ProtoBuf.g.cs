#pragma warning disable CS8019
global using ProtoBuf;
global using System;
global using System.Collections.Generic;
#pragma warning restore CS8019
