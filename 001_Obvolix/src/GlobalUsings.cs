global using Obvolix.Models;
global using Obvolix.Services;
global using Obvolix.Views;
global using Markdig;
