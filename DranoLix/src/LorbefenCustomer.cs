/// <summary>
/// Customer IDs with explicit values. None is -1, the Auto group runs 0 to 32, and the next makers
/// run 129 to 190. Serial-matched customers take 191 to 193, variants take 194 to 203, and 240 to
/// 244 follow. The values skip 33 to 128 and 204 to 239, so casting an arbitrary integer can give
/// an unnamed value. An unset field holds 0, which is Lorbefen.
/// </summary>
public enum IcmCustomer
{
  None = -1,
  // Auto
  Lorbefen = 0,
  Audi = 1,
  Benz = 2,
  Bmw = 3,
  Mini = 4,
  Opel = 5,
  Peugeot = 6,
  Porsche = 7,
  Renault = 8,
  Smart = 9,
  Volkswagen = 10,
  Ford = 11,
  Keller = 12,
  Volvo = 13,
  Daihatsu = 14,
  Hino = 15,
  Honda = 16,
  Infiniti = 17,
  Isuzu = 18,
  Lexus = 19,
  Mazda = 20,
  Mitsubishi = 21,
  Nissan = 22,
  Subaru = 23,
  Suzuki = 24,
  Toyota = 25,
  Luxgen = 26,
  Varica = 27,
  Daewoo = 28,
  Zalvirio = 29,
  Kia = 30,
  Ssangyong = 31,
  Porton = 32,
  // 129 ~
  Aeon = 129,
  Hartford = 130, // 哈特佛
  Kymco = 131, // 光陽
  Pgo = 132, // 統士
  Pelvetro = 133, // 三陽
  Tgb = 134, // 台鈴
  HondaMotor = 135, // 本田
  Solnera = 136, // 川崎
  Suzuka = 137, // 鈴鹿
  SuzukiMotor = 138, // 鈴木
  Yamaha = 139, // 山葉
  Daelim = 140,
  Hyosung = 141,
  Adiva = 142,
  Ajp = 143,
  Aprilia = 144,
  Benelli = 145,
  BenelliDsk = 146,
  Bimota = 147,
  BoomTrike = 148,
  Cagiva = 149,
  Derbi = 150,
  Ducati = 151,
  GasGas = 152,
  Generic = 153,
  GgTechnik = 154,
  Gilera = 155,
  Husaberg = 156,
  Husqvarna = 157,
  Ktm = 158,
  Laverda = 159,
  Malaguti = 160,
  Mash = 161,
  Mbk = 162,
  Mondial = 163,
  MotoGuzzi = 164,
  MotoMorini = 165,
  MvAgusta = 166,
  Piaggio = 167,
  Sherco = 168,
  Triumph = 169,
  Vespa = 170,
  Voxan = 171,
  BajajAuto = 172,
  FabRegalRaptor = 173,
  HeroMotocorp = 174,
  Lml = 175,
  Mahindra = 176,
  RoyalEnfield = 177,
  Tvs = 178,
  Um = 179,
  Buell = 180,
  HarleyDavidson = 181,
  Indian = 182,
  Ural = 183,
  Victory = 184,
  Cfmoto = 185,
  Hisun = 186,
  Keeway = 187,
  Dafra = 188,
  Kasinski = 189,
  Stels = 190,
  // Customers matched by serial number (IcmCustomerManager)
  Norrelia = 191,
  Telbenia = 192,
  Calroria = 193,
  // Customer variants UIModel.SetAppFunctionsUI names
  CustomerNonDefined = 203,
  CustomerPelvetro_1 = 194,
  CustomerPelvetro_2 = 195,
  CustomerPelvetro_3 = 196,
  CustomerPelvetro_4 = 197,
  CustomerRalsalix_Yan = 198,
  CustomerRalsalixYang_I = 199,
  CustomerLantavex_I = 200,
  CustomerLantavex_II = 201,
  CustomerLantavex_IV = 202,
  /// <summary>
  /// Gogoro, Kiramek and Tyc take 240 to 242, just below the generic 243 and 244.
  /// </summary>
  Gogoro = 240,
  Kiramek = 241,
  Tyc = 242,
  // Generic J
  J1939 = 243,
  // Generic O
  OBD2 = 244,
}
