using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVOFEN.Models;
using SQLite;

namespace IXVOFEN.Data
{
    /// <summary>
    /// The app's SQLite file in the local application-data folder.
    /// </summary>
    public class Database
    {
        private readonly SQLiteConnection connessione;

        public Database()
        {
            var cartella = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            connessione = new SQLiteConnection(Path.Combine(cartella, "IXVOFEN.db3"));
            CreaTabelle();
        }

        private void CreaTabelle()
        {
            connessione.CreateTable<Dispositivo>();
            connessione.CreateTable<Modello>();
            connessione.CreateTable<TableVG>();
        }

        public List<Dispositivo> GetDispositivi()
        {
            return connessione.Table<Dispositivo>().ToList();
        }

        /// <summary>
        /// A new device (ID 0) gets a new ID; a stored one keeps its own. Returns the ID.
        /// </summary>
        public int SalvaDispositivo(Dispositivo dispositivo)
        {
            if (dispositivo.ID == 0)
                connessione.Insert(dispositivo);
            else
                connessione.Update(dispositivo);
            return dispositivo.ID;
        }

        /// <summary>
        /// Returns the number of rows deleted.
        /// </summary>
        public int CancellaDispositivo(Dispositivo dispositivo)
        {
            return connessione.Delete(dispositivo);
        }

        public List<Modello> GetModelli()
        {
            return connessione.Table<Modello>().ToList();
        }

        /// <summary>
        /// The list replaces the stored models.
        /// </summary>
        public void SalvaListaModelli(List<Modello> modelli)
        {
            connessione.RunInTransaction(() =>
            {
                connessione.DeleteAll<Modello>();
                connessione.InsertAll(modelli);
            });
        }

        /// <summary>
        /// The settings row; a new one, with its defaults, when none is stored.
        /// </summary>
        public TableVG GetVG()
        {
            return connessione.Table<TableVG>().FirstOrDefault() ?? new TableVG();
        }

        public void SalvaVG(TableVG vg)
        {
            connessione.RunInTransaction(() =>
            {
                connessione.DeleteAll<TableVG>();
                connessione.Insert(vg);
            });
        }

        /// <summary>
        /// Drops every table and makes it again, empty.
        /// </summary>
        public void RigeneraDB()
        {
            connessione.DropTable<Dispositivo>();
            connessione.DropTable<Modello>();
            connessione.DropTable<TableVG>();
            CreaTabelle();
        }
    }
}
