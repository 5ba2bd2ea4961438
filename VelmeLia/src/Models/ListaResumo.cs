/*
 * Summary row: an option label, the chosen value's text, its model object and a selection
 * callback.
 */
using VelmeLia.Database;
using System;

namespace VelmeLia.Models
{
    public class ListaResumo
    {
        public string OpcaoName { get; set; }
        public string OpcaoEscolha { get; set; }
        public object OpcaoModel { get; set; }

        public Action ActionItemSelect { get; set; }
    }
}
