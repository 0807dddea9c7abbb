/*
 * Tests the GizliBilgi window end to end by pressing its buttons inside a real message loop and
 * answering every dialog the click opens. Bas puts text and a password into the window, clicks a
 * button from the Shown handler and collects the results in a Sonuc. While the click runs, a timer
 * looks for new open forms and queues Cevapla for each one. Cevapla closes message boxes after
 * recording them, and fills file dialogs with paths from the given list in the order the dialogs
 * appear. Each test gets its own temporary folder, which is deleted afterwards.
 */
namespace GizliBilgi.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using Xunit;

    public class GizliBilgiTestleri : IDisposable
    {
        // Her test kendi gecici klasorunu kullanir (var olan hedef, kaydet diyalogunu tekrar sordurur)
        private readonly string klasor = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public GizliBilgiTestleri()
        {
            Directory.CreateDirectory(klasor);
        }

        public void Dispose()
        {
            Directory.Delete(klasor, true);
        }

        // Bir dugmeye basildiginda gorulenler
        private class Sonuc
        {
            /// <summary>
            /// Captions of the message boxes, in the order they were shown.
            /// </summary>
            public List<string> Basliklar = new List<string>();
            /// <summary>
            /// Message box texts, plus the message of any exception thrown by the click.
            /// </summary>
            public List<string> Mesajlar = new List<string>();
            /// <summary>
            /// Number of file dialogs answered so far; it is also the index of the next path in
            /// dosyalar.
            /// </summary>
            public int Diyaloglar;
            /// <summary>
            /// Text of the metin box, read after the click has returned.
            /// </summary>
            public string Metin;
        }

        // Icinde bilgi gizlenmemis kucuk bir BMP dosyasi
        private string Resim()
        {
            // The name is fixed, so a second call in the same test overwrites the same file.
            string yol = Path.Combine(klasor, "kaynak.bmp");
            using (Bitmap resim = new Bitmap(40, 30))
                resim.Save(yol, ImageFormat.Bmp);
            return yol;
        }

        private static IEnumerable<Control> Tumu(Control ust)
        {
            // Depth-first: each control comes before its own children.
            foreach (Control alt in ust.Controls)
            {
                yield return alt;
                foreach (Control torun in Tumu(alt))
                    yield return torun;
            }
        }

        // Pencereyi acar, metin ve parolayi yazar, dugmeye basar; acilan dosya diyaloglarina
        // sirayla verilen yollari yazar (null ise iptal eder), mesaj kutularini okuyup kapatir
        private Sonuc Bas(string dugme, string metin, string parola, params string[] dosyalar)
        {
            Sonuc sonuc = new Sonuc();
            // The timer keeps ticking while a dialog stays open, so this list stops the same
            // dialog from being answered twice.
            List<Form> cevaplanan = new List<Form>();
            using (GizliBilgi pencere = new GizliBilgi())
            using (Timer zamanlayici = new Timer())
            {
                pencere.Controls["metin"].Text = metin;
                pencere.Controls["parola"].Text = parola;
                zamanlayici.Interval = 100;
                zamanlayici.Tick += delegate
                {
                    foreach (Form diyalog in Application.OpenForms.Cast<Form>().ToArray())
                        if (diyalog != pencere && !cevaplanan.Contains(diyalog))
                        {
                            cevaplanan.Add(diyalog);
                            // Ic ice acilan diyalog zamanlayiciyi durdurmasin diye sonra tikla
                            pencere.BeginInvoke((Action)(() => Cevapla(diyalog, sonuc, dosyalar)));
                        }
                };
                // PerformClick runs synchronously, and any modal dialog it opens runs its own
                // message loop, where the timer still fires; the text is read and the window
                // closed only after every dialog has been answered.
                pencere.Shown += delegate
                {
                    zamanlayici.Start();
                    // Yakalanmayan bir hata, pencere kapanmadan sonraki testleri kilitlemesin diye mesaj olarak alinir
                    try
                    {
                        ((Button)pencere.Controls[dugme]).PerformClick();
                    }
                    catch (Exception hata)
                    {
                        sonuc.Mesajlar.Add(hata.Message);
                    }
                    zamanlayici.Stop();
                    sonuc.Metin = pencere.Controls["metin"].Text;
                    pencere.Close();
                };
                // Blocks until pencere.Close ends the loop, so Bas returns with a complete Sonuc.
                Application.Run(pencere);
            }
            return sonuc;
        }

        private static void Cevapla(Form diyalog, Sonuc sonuc, string[] dosyalar)
        {
            List<Button> dugmeler = Tumu(diyalog).OfType<Button>().ToList();
            // A form with a non-public instance field named msgbox_text is handled as a message
            // box; any other form is handled as a file dialog.
            FieldInfo mesaj = diyalog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            if (mesaj != null)
            {
                sonuc.Basliklar.Add(diyalog.Text);
                sonuc.Mesajlar.Add((string)mesaj.GetValue(diyalog));
                dugmeler.First(d => d.Text == "OK").PerformClick();
                return;
            }
            // For Bas("butonyaz", ..., kaynak, hedef), the first dialog gets kaynak and the second
            // gets hedef; a third would get null and be cancelled. A single (string)null cancels
            // the first dialog.
            string yol = sonuc.Diyaloglar < dosyalar.Length ? dosyalar[sonuc.Diyaloglar] : null;
            sonuc.Diyaloglar++;
            if (yol == null)
                dugmeler.First(d => d.Text == "Cancel").PerformClick();
            else
            {
                // The first ComboBox with empty text is taken as the file name box.
                Tumu(diyalog).OfType<ComboBox>().First(k => k.Text == "").Text = yol;
                dugmeler.First(d => d.Text == "Open" || d.Text == "Save").PerformClick();
            }
        }

        [Fact]
        public void Acilis_PencereSimgesiyleGorunur()
        {
            using (GizliBilgi pencere = new GizliBilgi())
            {
                bool gorundu = false;
                pencere.Shown += delegate { gorundu = pencere.Visible; pencere.Close(); };
                Application.Run(pencere);
                Assert.True(gorundu);
                Assert.Equal(16, pencere.Icon.Width);
            }
        }

        [Fact]
        public void BilgiYaz_MetniKopyaninSonBitlerineGizler()
        {
            string kaynak = Resim(), hedef = Path.Combine(klasor, "hedef.bmp");
            Sonuc sonuc;
            // Baska bir programin okumak icin actigi kaynak da kullanilabilir
            using (File.OpenRead(kaynak))
                sonuc = Bas("butonyaz", "Çağ 2013 şöyle ÜİĞ?", "abc", kaynak, hedef);
            // Single also checks that exactly one message box appeared.
            Assert.StartsWith("İşlem başarıyla tamamlandı!", sonuc.Mesajlar.Single());
            byte[] once = File.ReadAllBytes(kaynak), sonra = File.ReadAllBytes(hedef);
            Assert.Equal(once.Length, sonra.Length);
            // The first 50 bytes lie inside the BMP headers, which must stay unchanged.
            Assert.Equal(once.Take(50), sonra.Take(50));
            // Yalnizca son bitler degisir
            Assert.Equal(once.Select(b => b | 1), sonra.Select(b => b | 1));
            // Shows that something was actually written.
            Assert.NotEqual(once, sonra);
        }

        [Fact]
        public void BilgiYaz_HatalariBildirir()
        {
            Sonuc bos = Bas("butonyaz", "  ", "");
            Assert.Equal(new[] { "Lütfen gizlenecek metni girin!" }, bos.Mesajlar);
            // Whitespace-only text is rejected before any file dialog opens.
            Assert.Equal(0, bos.Diyaloglar);
            Assert.Equal(new[] { "Lütfen kaynak ve hedef dosya seçin!" }, Bas("butonyaz", "x", "", (string)null).Mesajlar);
            // Resim rewrites kaynak.bmp; the text contains a non-ASCII letter, so the operation
            // still finishes but adds a note.
            Sonuc ascii = Bas("butonyaz", "café", "", Resim(), Path.Combine(klasor, "hedef.bmp"));
            Assert.StartsWith("İşlem tamamlandı!\nNOT: Girilen metinde ASCII'de olmayan", ascii.Mesajlar.Single());
            string kaynak = Resim();
            // FileShare.None makes the window's own open fail. File.OpenRead in the earlier test
            // allows shared reading, so there the write succeeded.
            using (new FileStream(kaynak, FileMode.Open, FileAccess.Read, FileShare.None))
                Assert.StartsWith("Kaynak dosya açılamadı!", Bas("butonyaz", "x", "", kaynak, Path.Combine(klasor, "yeni.bmp")).Mesajlar.Single());
        }

        [Fact]
        public void BilgiOku_GizlenenMetniAyniParolaylaGeriOkur()
        {
            string kaynak = Resim();
            // "nn" icindeki bitler karakter sinirinda olmayan bir bitis isareti (]]) olusturur; "?" de bir karakterdir;
            // " o " bosluk kodlari arasinda \o\ gibi gorunur
            foreach (string yazi in new[] { "Çağ 2013 şöyle ÜİĞ", "Benim annem o gün geldi mi?" })
            {
                // The lengths are 18 and 27, so each text gets its own target file.
                string hedef = Path.Combine(klasor, yazi.Length + ".bmp");
                Bas("butonyaz", yazi, "abc", kaynak, hedef);
                Assert.Equal(yazi, Bas("butonoku", "", "abc", hedef).Metin);
            }
        }

        [Fact]
        public void BilgiOku_HatalariBildirir()
        {
            string kaynak = Resim(), hedef = Path.Combine(klasor, "hedef.bmp");
            Bas("butonyaz", "gizli", "abc", kaynak, hedef);
            // With the wrong password, the message appears and the text box keeps its earlier
            // contents.
            Sonuc yanlis = Bas("butonoku", "önceki", "xyz", hedef);
            Assert.StartsWith("Dosya parola korumalı!", yanlis.Mesajlar.Single());
            Assert.Equal("önceki", yanlis.Metin);
            // An untouched image reports that nothing has been hidden in it.
            Assert.Equal(new[] { "Bu dosyaya daha önce bilgi gizlenmedi!" }, Bas("butonoku", "", "", kaynak).Mesajlar);
            Assert.Equal(new[] { "Lütfen kaynak dosya seçin!" }, Bas("butonoku", "", "", (string)null).Mesajlar);
            using (new FileStream(hedef, FileMode.Open, FileAccess.Read, FileShare.None))
                Assert.StartsWith("Kaynak dosya açılamadı!", Bas("butonoku", "", "", hedef).Mesajlar.Single());
        }

        [Fact]
        public void Hakkinda_MesajKutusuGosterir()
        {
            // Only the caption is checked; the text is still recorded and the box is closed.
            Assert.Equal(new[] { "Hakkında" }, Bas("butonhakkinda", "", "").Basliklar);
        }
    }
}
