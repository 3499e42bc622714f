#pragma warning disable 1591

namespace DranoLix
{
	public partial class Resource
	{
		public partial class Id
		{
			
			// aapt resource value: 0x7f0c9000
			public const int btnAmqStart = 2131529728;
			
			// aapt resource value: 0x7f0c9001
			public const int tvAmqStatus = 2131529729;
			
			// aapt resource value: 0x7f0c9002
			public const int btnRemoteDiagStart = 2131529730;
			
			// aapt resource value: 0x7f0c9003
			public const int tvRemoteRecv = 2131529731;
			
			// aapt resource value: 0x7f0c9004
			public const int tvRemoteSend = 2131529732;
			
			// aapt resource value: 0x7f0c9005
			public const int rvDataMonitor = 2131529733;
			
			// aapt resource value: 0x7f0c9006
			public const int btnAmqSend = 2131529734;
			
			// aapt resource value: 0x7f0c9007
			public const int lvLiveDataItems = 2131529735;
			
			// aapt resource value: 0x7f0c9008
			public const int rlLeftTop = 2131529736;
			
			// aapt resource value: 0x7f0c9009
			public const int rlRightTop = 2131529737;
			
			// aapt resource value: 0x7f0c900a
			public const int rlLeftBottom = 2131529738;
			
			// aapt resource value: 0x7f0c900b
			public const int rlRightBottom = 2131529739;
			
			// aapt resource value: 0x7f0c900c
			public const int tvLeftTopTitle = 2131529740;
			
			// aapt resource value: 0x7f0c900d
			public const int tvLeftTopValue = 2131529741;
			
			// aapt resource value: 0x7f0c900e
			public const int tvLeftTopUnit = 2131529742;
			
			// aapt resource value: 0x7f0c900f
			public const int tvRightTopTitle = 2131529743;
			
			// aapt resource value: 0x7f0c9010
			public const int tvRightTopValue = 2131529744;
			
			// aapt resource value: 0x7f0c9011
			public const int tvRightTopUnit = 2131529745;
			
			// aapt resource value: 0x7f0c9012
			public const int tvLeftBottomTitle = 2131529746;
			
			// aapt resource value: 0x7f0c9013
			public const int tvLeftBottomValue = 2131529747;
			
			// aapt resource value: 0x7f0c9014
			public const int tvLeftBottomUnit = 2131529748;
			
			// aapt resource value: 0x7f0c9015
			public const int tvRightBottomTitle = 2131529749;
			
			// aapt resource value: 0x7f0c9016
			public const int tvRightBottomValue = 2131529750;
			
			// aapt resource value: 0x7f0c9017
			public const int tvRightBottomUnit = 2131529751;
			
			// aapt resource value: 0x7f0c9018
			public const int imgReadinessMis = 2131529752;
			
			// aapt resource value: 0x7f0c9019
			public const int imgReadinessFue = 2131529753;
			
			// aapt resource value: 0x7f0c901a
			public const int imgReadinessCcm = 2131529754;
			
			// aapt resource value: 0x7f0c901b
			public const int imgReadinessCat = 2131529755;
			
			// aapt resource value: 0x7f0c901c
			public const int imgReadinessHca = 2131529756;
			
			// aapt resource value: 0x7f0c901d
			public const int imgReadinessEva = 2131529757;
			
			// aapt resource value: 0x7f0c901e
			public const int imgReadinessAir = 2131529758;
			
			// aapt resource value: 0x7f0c901f
			public const int imgReadinessAcr = 2131529759;
			
			// aapt resource value: 0x7f0c9020
			public const int imgReadinessO2s = 2131529760;
			
			// aapt resource value: 0x7f0c9021
			public const int imgReadinessHtr = 2131529761;
			
			// aapt resource value: 0x7f0c9022
			public const int imgReadinessEgr = 2131529762;
			
			// aapt resource value: 0x7f0c9023
			public const int imgReadinessHcc = 2131529763;
			
			// aapt resource value: 0x7f0c9024
			public const int imgReadinessNox = 2131529764;
			
			// aapt resource value: 0x7f0c9025
			public const int imgReadinessBps = 2131529765;
			
			// aapt resource value: 0x7f0c9026
			public const int imgReadinessDpf = 2131529766;
		}
		
		public partial class Layout
		{
			
			// aapt resource value: 0x7f0d9000
			public const int fragment_test_func = 2131595264;
			
			// aapt resource value: 0x7f0d9001
			public const int fragment_remote_diag = 2131595265;
			
			// aapt resource value: 0x7f0d9002
			public const int fragment_data_monitor = 2131595266;
			
			// aapt resource value: 0x7f0d9003
			public const int dialog_live_data = 2131595267;
		}
	}
}
